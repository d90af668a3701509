/*
 * Wraps a delegate and a fixed argument list in an object that implements IReflect. A late-bound
 * caller that invokes the default member, either by the name "[DISPID=0]" or through
 * InvokeDefault, runs the delegate with those arguments. Every other reflection query and
 * invocation is forwarded to DelegateDispatcher's own Type, so callers see only its members. A
 * void delegate yields null.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;

namespace LiveSupport
{
    /// <summary>
    /// Dirty hack to co-operate with another script engine
    /// </summary>
    public class DelegateDispatcher : System.Reflection.IReflect
    {
        /// <summary>
        /// Arguments passed to the delegate on every invocation; the constructor guarantees a
        /// non-null array.
        /// </summary>
        object[] args;
        Delegate handler;
        Type type;

        public DelegateDispatcher(Delegate handler, params object[] args)
        {
            // All IReflect members below forward to this Type rather than to the delegate or its
            // target.
            type = typeof(DelegateDispatcher);
            if (handler == null)
            {
                throw new ArgumentNullException("handler");
            }
            this.handler = handler;
            this.args = args;
            // A null passed explicitly as the params array arrives here as null; the empty array
            // makes DynamicInvoke call with zero arguments.
            if (this.args == null)
            {
                this.args = new object[0];
            }
        }

        /// <summary>
        /// DispId 0 marks this method as the default member, which COM clients call when they
        /// invoke the object itself.
        /// </summary>
        [DispId(0)]
        public object InvokeDefault()
        {
            // DynamicInvoke throws when the stored arguments do not match the delegate's parameter
            // count or types.
            object rt = handler.DynamicInvoke(args);
            if (handler.Method.ReturnType == typeof(void))
            {
                return null;
            }
            else
            {
                return rt;
            }
        }

        public static DelegateDispatcher OneReturn(OneReturnFunction func)
        {
            // No arguments are stored, so each call passes zero arguments to func.
            return new DelegateDispatcher(func);
        }

        FieldInfo IReflect.GetField(string name, System.Reflection.BindingFlags bindingAttr)
        {
            return type.GetField(name, bindingAttr);
        }

        FieldInfo[] IReflect.GetFields(System.Reflection.BindingFlags bindingAttr)
        {
            return type.GetFields(bindingAttr);
        }

        MemberInfo[] IReflect.GetMember(string name, System.Reflection.BindingFlags bindingAttr)
        {
            return type.GetMember(name, bindingAttr);
        }

        MemberInfo[] IReflect.GetMembers(System.Reflection.BindingFlags bindingAttr)
        {
            return type.GetMembers(bindingAttr);
        }

        MethodInfo IReflect.GetMethod(string name, System.Reflection.BindingFlags bindingAttr)
        {
            return type.GetMethod(name, bindingAttr);
        }

        MethodInfo IReflect.GetMethod(string name, System.Reflection.BindingFlags bindingAttr, System.Reflection.Binder binder, Type[] types, System.Reflection.ParameterModifier[] modifiers)
        {
            return type.GetMethod(name, bindingAttr, binder, types, modifiers);
        }

        MethodInfo[] IReflect.GetMethods(System.Reflection.BindingFlags bindingAttr)
        {
            return type.GetMethods(bindingAttr);
        }

        PropertyInfo[] IReflect.GetProperties(System.Reflection.BindingFlags bindingAttr)
        {
            return type.GetProperties(bindingAttr);
        }

        PropertyInfo IReflect.GetProperty(string name, System.Reflection.BindingFlags bindingAttr)
        {
            return type.GetProperty(name, bindingAttr);
        }

        PropertyInfo IReflect.GetProperty(string name, System.Reflection.BindingFlags bindingAttr, System.Reflection.Binder binder, Type returnType, Type[] types, System.Reflection.ParameterModifier[] modifiers)
        {
            return type.GetProperty(name, bindingAttr, binder, returnType, types, modifiers);
        }

        object IReflect.InvokeMember(string name, System.Reflection.BindingFlags invokeAttr, System.Reflection.Binder binder, object target, object[] args, System.Reflection.ParameterModifier[] modifiers, System.Globalization.CultureInfo culture, string[] namedParameters)
        {
            if (name == "[DISPID=0]")
            {
                return InvokeDefault();
            }
            // Any other name goes to this type's own members; the modifiers, culture and named
            // parameters are not passed on.
            return type.InvokeMember(name, invokeAttr, binder, target, args);
        }

        Type IReflect.UnderlyingSystemType
        {
            get { return type.UnderlyingSystemType; }
        }
    }
}
