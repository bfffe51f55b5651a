// Stand-in for the XAF host's views: a detail view and a list view of a business class, with one view item
// for each public property (id = property name), whose controls are created when the view is shown.
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Mobile.Editors;
using DevExpress.ExpressApp.Mobile.MobileModel;

namespace DevExpress.ExpressApp {
    public interface IViewInfo {
        ITypeInfo ObjectTypeInfo { get; }
    }
    public abstract class View : IViewInfo {
        private readonly ViewEditMode viewEditMode;
        protected View(string id, Type objectType, ViewEditMode viewEditMode) {
            Id = id;
            ObjectTypeInfo = XafTypesInfo.Instance.FindTypeInfo(objectType);
            this.viewEditMode = viewEditMode;
        }
        public string Id { get; private set; }
        public ITypeInfo ObjectTypeInfo { get; private set; }
        public object CurrentObject { get; protected set; }
        public ViewEditMode GetViewEditMode() {
            return viewEditMode;
        }
        protected internal abstract void CreateControls();
        protected static List<ViewItem> CreateItems(Type objectType) {
            // This stub creates one item for each public property, with no layout or visibility,
            // whereas XAF builds a view's items from the application model.
            return objectType.GetProperties().Select(property => new ViewItem(property.Name)).ToList();
        }
    }
    public class DetailView : View {
        public DetailView(object currentObject, ViewEditMode viewEditMode)
            : base(currentObject.GetType().Name + "_DetailView", currentObject.GetType(), viewEditMode) {
            CurrentObject = currentObject;
            Items = CreateItems(currentObject.GetType());
        }
        public List<ViewItem> Items { get; private set; }
        protected internal override void CreateControls() {
            Items.ForEach(item => item.CreateControl());
        }
    }
    public class ListView : View {
        public ListView(Type objectType) : base(objectType.Name + "_ListView", objectType, ViewEditMode.View) {
            Editor = new MobileListEditor(new ListRowViewItem("Row", CreateItems(objectType)));
        }
        public ListEditor Editor { get; private set; }
        protected internal override void CreateControls() {
            ListRowViewItem rowItem = ((MobileListEditor)Editor).RowItem;
            rowItem.CreateControl();
            rowItem.Items.ForEach(item => item.CreateControl());
        }
    }
}
namespace DevExpress.ExpressApp.Editors {
    public enum ViewEditMode { View, Edit }
    public enum ViewItemVisibility { Show, Hide, ShowEmptySpace }
    public class ViewItem {
        public ViewItem(string id) {
            Id = id;
        }
        public string Id { get; private set; }
        public object Control { get; private set; }
        internal void CreateControl() {
            // Every item gets the same kind of control in this stub, whereas XAF creates a control
            // that suits each item's property editor.
            Control = new TitledComponent();
        }
    }
    public abstract class ListEditor { }
}
namespace DevExpress.ExpressApp.Mobile.Editors {
    public class MobileListEditor : ListEditor {
        public MobileListEditor(ListRowViewItem rowItem) {
            RowItem = rowItem;
        }
        public ListRowViewItem RowItem { get; private set; }
    }
    public class ListRowViewItem : ViewItem {
        public ListRowViewItem(string id, List<ViewItem> items) : base(id) {
            Items = items;
        }
        public List<ViewItem> Items { get; private set; }
    }
}
