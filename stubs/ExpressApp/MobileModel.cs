// Stand-in for the XAF mobile platform's view model: the components, properties, data sources and logic
// that the host sends to the mobile client, the window template that holds them, and the client helpers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;
using DevExpress.ExpressApp.Mobile.MobileModel;

namespace DevExpress.ExpressApp.Mobile.MobileModel {
    public abstract class Component { }
    public class TitledComponent : Component {
        public IDictionary<string, string> Style { get; } = new Dictionary<string, string>();
        public string Visible { get; set; }
        public string Disabled { get; set; }
    }
    public class ModelProperty {
        public string Name { get; set; }
        public object DefaultValue { get; set; }
        public Method Getter { get; set; }
    }
    public class CalculatedField {
        public string Name { get; set; }
        public Method Getter { get; set; }
    }
    public class DataSource {
        public List<CalculatedField> CalculatedFields { get; } = new List<CalculatedField>();
    }
    public class Method {
        public Logic Logic { get; set; }
    }
    public class Logic {
        public LogicVariable[] Variables { get; set; }
        public LogicCall[] Calls { get; set; }
    }
    public class LogicVariable {
        public string Name { get; set; }
        public object Value { get; set; }
    }
    [JsonConverter(typeof(JsonStringEnumConverter<Flow>))]
    public enum Flow { Break }
    [JsonDerivedType(typeof(LogicSwitch), "switch")]
    [JsonDerivedType(typeof(LogicEvent), "event")]
    [JsonDerivedType(typeof(LogicSetValue), "setValue")]
    public abstract class LogicCall { }
    public class LogicSwitch : LogicCall {
        public string Expr { get; set; }
        public LogicCase[] Cases { get; set; }
    }
    public class LogicCase {
        public string ValueExpr { get; set; }
        public LogicCall[] Calls { get; set; }
    }
    public class LogicEvent : LogicCall {
        public Flow? Flow { get; set; }
        public string ReturnExpr { get; set; }
    }
    public class LogicSetValue : LogicCall {
        public string LeftExpr { get; set; }
        public string ValueExpr { get; set; }
    }
}
namespace DevExpress.ExpressApp.Mobile.Templates {
    public class MobileWindowTemplate {
        public ViewModelManager ViewModelManager { get; } = new ViewModelManager();
    }
    public class ViewModelManager {
        public Dictionary<string, ModelProperty> Properties { get; } = new Dictionary<string, ModelProperty>();
        public Dictionary<string, DataSource> DataSources { get; } = new Dictionary<string, DataSource>();
        public ModelProperty RegisterProperty(string propertyPath) {
            ModelProperty property;
            if (!Properties.TryGetValue(propertyPath, out property)) {
                property = new ModelProperty() { Name = propertyPath };
                Properties.Add(propertyPath, property);
            }
            return property;
        }
        public void BindToModel(string propertyPath, object value) {
            RegisterProperty(propertyPath).DefaultValue = value;
        }
    }
}
namespace DevExpress.ExpressApp.Mobile {
    public static class StringExtensions {
        public static string ToClientIdentifier(this string value) {
            return new string(value.Select(c => char.IsLetterOrDigit(c) || c == '_' ? c : '_').ToArray());
        }
    }
    public static class DateTimeJavaScript {
        public static long ToJavaScriptTicks(DateTime value) {
            return (long)(value.ToUniversalTime() - DateTime.UnixEpoch).TotalMilliseconds;
        }
        public static long ToJavaScriptTicks(TimeSpan value) {
            return (long)value.TotalMilliseconds;
        }
    }
}
