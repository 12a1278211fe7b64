using System;
using System.Reflection;

namespace Telveren.Tools
{
    /// <summary>
    /// Reflection helpers: read and write properties named by string, call methods by name.
    /// </summary>
    public static class ClassTools
    {
        private const BindingFlags InstanceMembers = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
        private const BindingFlags StaticMembers = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.FlattenHierarchy;

        /// <summary>
        /// Reads a property (or field) of o; a dotted path ("Customer.Name") is followed member by
        /// member. A null object on the way gives null.
        /// </summary>
        public static object Resolve(this object o, string propertyName)
        {
            foreach (string part in propertyName.Split('.'))
            {
                if (o == null)
                    return null;
                Type type = o.GetType();
                PropertyInfo property = type.GetProperty(part, InstanceMembers);
                if (property != null)
                {
                    o = property.GetValue(o, null);
                    continue;
                }
                FieldInfo field = type.GetField(part, InstanceMembers);
                if (field == null)
                    throw new MissingMemberException(type.Name, part);
                o = field.GetValue(o);
            }
            return o;
        }

        /// <summary>
        /// Writes a property (or field) of o; with a dotted path the last member of the path is
        /// written. The value is converted to the member's type when it has another one.
        /// </summary>
        public static void SetProperty(this object o, string propertyName, object value)
        {
            int dot = propertyName.LastIndexOf('.');
            if (dot >= 0)
            {
                o = Resolve(o, propertyName.Substring(0, dot));
                propertyName = propertyName.Substring(dot + 1);
            }
            Type type = o.GetType();
            PropertyInfo property = type.GetProperty(propertyName, InstanceMembers);
            if (property != null)
            {
                property.SetValue(o, Convert(value, property.PropertyType), null);
                return;
            }
            FieldInfo field = type.GetField(propertyName, InstanceMembers);
            if (field == null)
                throw new MissingMemberException(type.Name, propertyName);
            field.SetValue(o, Convert(value, field.FieldType));
        }

        public static void SetStaticProperty(Type procType, string propName, object value)
        {
            PropertyInfo property = procType.GetProperty(propName, StaticMembers);
            if (property != null)
            {
                property.SetValue(null, Convert(value, property.PropertyType), null);
                return;
            }
            FieldInfo field = procType.GetField(propName, StaticMembers);
            if (field == null)
                throw new MissingMemberException(procType.Name, propName);
            field.SetValue(null, Convert(value, field.FieldType));
        }

        /// <summary>
        /// Calls the method of that name and parameter types on value and returns its result.
        /// </summary>
        public static object InvokeMethod(object value, string methodName, Type[] types, object[] parameters)
        {
            MethodInfo method = value.GetType().GetMethod(methodName, InstanceMembers, null, types, null);
            if (method == null)
                throw new MissingMethodException(value.GetType().Name, methodName);
            return method.Invoke(value, parameters);
        }

        /// <summary>
        /// Removes every handler attached to the named event of target.
        /// </summary>
        public static void ClearEvents(object target, string eventName)
        {
            if (target == null)
                return;
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                EventInfo eventInfo = type.GetEvent(eventName, InstanceMembers | BindingFlags.DeclaredOnly);
                if (eventInfo == null)
                    continue;
                foreach (FieldInfo field in type.GetFields(InstanceMembers | BindingFlags.DeclaredOnly))
                {
                    if (field.FieldType != eventInfo.EventHandlerType)
                        continue;
                    Delegate handlers = field.GetValue(target) as Delegate;
                    if (handlers == null)
                        continue;
                    foreach (Delegate handler in handlers.GetInvocationList())
                    {
                        eventInfo.RemoveEventHandler(target, handler);
                    }
                }
                return;
            }
        }

        private static object Convert(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value))
                return value;
            Type target = Nullable.GetUnderlyingType(type) ?? type;
            if (target.IsEnum)
                return Enum.ToObject(target, value);
            return System.Convert.ChangeType(value, target, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
