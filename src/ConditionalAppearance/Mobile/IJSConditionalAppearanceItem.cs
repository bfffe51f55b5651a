/*
 * An appearance item that can merge another item into itself, attach to a component, and create
 * client getters.
 */
using DevExpress.ExpressApp.Mobile.MobileModel;

namespace DevExpress.ExpressApp.ConditionalAppearance.Mobile {
    public interface IJSConditionalAppearanceItem {
        void CombineValue(IJSConditionalAppearanceItem item);
        void AddToComponent(Component component, string modelName);
        CalculatedField CreateCalculatedField();
        ModelProperty CreateModelProperty();
    }
}
