using System;
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

namespace WelmeLio.Windows.COMWrapper
{
    /// <summary>
    /// Lets a COM automation object be used through a plain interface of this assembly: every call
    /// on the interface is forwarded late-bound, by member name, through Type.InvokeMember.
    /// Interface-typed results are wrapped again; Dispose releases the COM object.
    /// </summary>
    public class COMProxy : RealProxy
    {
        private object _comObject;

        private COMProxy(object comObject, Type type) : base(type)
        {
            _comObject = comObject;
        }

        public static object Wrap(object comObject, Type type)
        {
            if (comObject == null) return null;
            return new COMProxy(comObject, type).GetTransparentProxy();
        }

        public override IMessage Invoke(IMessage msg)
        {
            var call = (IMethodCallMessage)msg;
            var method = (MethodInfo)call.MethodBase;
            try
            {
                if (method.DeclaringType == typeof(IDisposable))
                {
                    Release();
                    return new ReturnMessage(null, null, 0, call.LogicalCallContext, call);
                }
                if (_comObject == null)
                    throw new ObjectDisposedException(method.DeclaringType.Name);
                if (method.DeclaringType == typeof(object))
                    return new ReturnMessage(method.Invoke(_comObject, call.Args), null, 0, call.LogicalCallContext, call);
                if (method.DeclaringType == typeof(IEnumerable))
                    return new ReturnMessage(((IEnumerable)_comObject).GetEnumerator(), null, 0, call.LogicalCallContext, call);

                string name = method.Name;
                BindingFlags flags = BindingFlags.InvokeMethod;
                if (method.IsSpecialName && name.StartsWith("get_"))
                {
                    flags = BindingFlags.GetProperty;
                    name = name.Substring(4);
                }
                else if (method.IsSpecialName && name.StartsWith("set_"))
                {
                    flags = BindingFlags.SetProperty;
                    name = name.Substring(4);
                }

                ParameterInfo[] parameters = method.GetParameters();
                object[] args = new object[call.ArgCount];
                for (int i = 0; i < args.Length; i++)
                    args[i] = Unwrap(call.GetArg(i));
                ParameterModifier[] modifiers = null;
                if (parameters.Length > 0)
                {
                    var modifier = new ParameterModifier(parameters.Length);
                    for (int i = 0; i < parameters.Length; i++)
                        modifier[i] = parameters[i].ParameterType.IsByRef;
                    modifiers = new[] { modifier };
                }

                object result = _comObject.GetType().InvokeMember(name, flags, null, _comObject, args, modifiers, null, null);
                return new ReturnMessage(Convert(result, method.ReturnType), args, args.Length, call.LogicalCallContext, call);
            }
            catch (TargetInvocationException ex)
            {
                return new ReturnMessage(ex.InnerException ?? ex, call);
            }
            catch (Exception ex)
            {
                return new ReturnMessage(ex, call);
            }
        }

        private void Release()
        {
            if (_comObject != null && Marshal.IsComObject(_comObject))
                Marshal.ReleaseComObject(_comObject);
            _comObject = null;
        }

        /// <summary>
        /// Wrapped arguments go over as their COM object, enums as their number.
        /// </summary>
        private static object Unwrap(object arg)
        {
            if (arg != null && RemotingServices.IsTransparentProxy(arg) && RemotingServices.GetRealProxy(arg) is COMProxy proxy)
                return proxy._comObject;
            if (arg is Enum)
                return System.Convert.ToInt32(arg, CultureInfo.InvariantCulture);
            return arg;
        }

        private static object Convert(object value, Type type)
        {
            if (type == typeof(void)) return null;
            if (value == null || value is DBNull) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type.IsInterface && Marshal.IsComObject(value)) return Wrap(value, type);
            if (type.IsInstanceOfType(value)) return value;
            if (type.IsEnum) return Enum.ToObject(type, System.Convert.ToInt64(value, CultureInfo.InvariantCulture));
            return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}
