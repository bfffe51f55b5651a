// Stand-in for the XAF host's type information, read by reflection: business classes, their members
// (dotted paths included), enum captions, and the criteria wrapper that parses a rule's criteria.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp.DC;

namespace DevExpress.ExpressApp {
    public class XafTypesInfo {
        public static readonly XafTypesInfo Instance = new XafTypesInfo();
        private readonly ConcurrentDictionary<Type, ITypeInfo> typeInfos = new ConcurrentDictionary<Type, ITypeInfo>();
        public ITypeInfo FindTypeInfo(Type type) {
            return typeInfos.GetOrAdd(type, t => new ReflectionTypeInfo(t));
        }
    }
}
namespace DevExpress.ExpressApp.DC {
    public interface ITypeInfo {
        Type Type { get; }
        bool IsPersistent { get; }
        IMemberInfo DefaultMember { get; }
        IMemberInfo FindMember(string name);
    }
    public interface IMemberInfo {
        string Name { get; }
        Type MemberType { get; }
        ITypeInfo MemberTypeInfo { get; }
        object GetValue(object obj);
    }
    internal class ReflectionTypeInfo : ITypeInfo {
        public ReflectionTypeInfo(Type type) {
            Type = type;
        }
        public Type Type { get; private set; }
        public bool IsPersistent {
            // Any class outside the core library counts as persistent in this stub, whereas XAF
            // decides this from the type's persistence mapping, so non-persistent business classes
            // are reported as persistent here.
            get { return Type.IsClass && Type.Assembly != typeof(object).Assembly; }
        }
        public IMemberInfo DefaultMember {
            get {
                var attribute = (DefaultPropertyAttribute)Attribute.GetCustomAttribute(Type, typeof(DefaultPropertyAttribute));
                return attribute == null ? null : FindMember(attribute.Name);
            }
        }
        public IMemberInfo FindMember(string name) {
            var path = new List<PropertyInfo>();
            Type type = Type;
            foreach (string part in name.Split('.')) {
                PropertyInfo property = type.GetProperty(part);
                if (property == null) {
                    return null;
                }
                path.Add(property);
                type = property.PropertyType;
            }
            return new ReflectionMemberInfo(name, path);
        }
    }
    internal class ReflectionMemberInfo : IMemberInfo {
        private readonly List<PropertyInfo> path;
        public ReflectionMemberInfo(string name, List<PropertyInfo> path) {
            Name = name;
            this.path = path;
        }
        public string Name { get; private set; }
        public Type MemberType {
            get { return path.Last().PropertyType; }
        }
        public ITypeInfo MemberTypeInfo {
            get { return XafTypesInfo.Instance.FindTypeInfo(MemberType); }
        }
        public object GetValue(object obj) {
            foreach (PropertyInfo property in path) {
                if (obj == null) {
                    return null;
                }
                obj = property.GetValue(obj);
            }
            return obj;
        }
    }
}
namespace DevExpress.ExpressApp.Utils {
    public class EnumDescriptor {
        private readonly Type enumType;
        public EnumDescriptor(Type enumType) {
            this.enumType = enumType;
        }
        public string GetCaption(object value) {
            string name = value as string ?? Enum.GetName(enumType, value);
            FieldInfo field = name == null ? null : enumType.GetField(name, BindingFlags.Public | BindingFlags.Static);
            if (field == null) {
                return null;
            }
            var description = (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
            return description != null ? description.Description : field.Name;
        }
        public object ParseCaption(string caption) {
            string name = Enum.GetNames(enumType).FirstOrDefault(n => GetCaption(n) == caption);
            return name == null ? null : Enum.Parse(enumType, name);
        }
    }
}
namespace DevExpress.Persistent.Base {
    public class CriteriaWrapper {
        public CriteriaWrapper(Type objectType, string criteria) {
            CriteriaOperator = CriteriaOperator.TryParse(criteria);
        }
        public CriteriaOperator CriteriaOperator { get; private set; }
    }
}
