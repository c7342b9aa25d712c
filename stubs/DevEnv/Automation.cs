// Stand-in for Visual Studio's automation objects: presents the plain classes of this folder
// through the served EnvDTE interfaces. Each call goes by its member name to the plain object
// (get_X and set_X to its property X, or to its method X for a property with parameters);
// any member the plain object lacks throws NotImplementedException.

using System;
using System.Linq;
using System.Reflection;

namespace DevEnv {

  public class Automation : DispatchProxy {

    private object _target;

    public static T Wrap<T>(object target) {
      return (T)Wrap(typeof(T), target);
    }

    public static object Wrap(Type type, object target) {
      if (target == null || !type.IsInterface || type.IsInstanceOfType(target)) {
        return target;
      }
      object proxy = typeof(DispatchProxy).GetMethod("Create").MakeGenericMethod(type, typeof(Automation)).Invoke(null, null);
      ((Automation)proxy)._target = target;
      return proxy;
    }

    public static object Unwrap(object value) {
      Automation proxy = value as Automation;
      return proxy == null ? value : proxy._target;
    }

    protected override object Invoke(MethodInfo method, object[] args) {
      bool getter = method.Name.StartsWith("get_"), setter = method.Name.StartsWith("set_");
      string name = getter || setter ? method.Name.Substring(4) : method.Name;
      object[] plain = args.Select(Unwrap).ToArray();
      PropertyInfo property = _target.GetType().GetProperty(name);
      if (property != null && getter && args.Length == 0) {
        return Wrap(method.ReturnType, property.GetValue(_target));
      }
      if (property != null && setter && args.Length == 1) {
        property.SetValue(_target, plain[0]);
        return null;
      }
      MethodInfo target = _target.GetType().GetMethods().FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args.Length);
      if (target == null) {
        throw new NotImplementedException(method.DeclaringType.Name + "." + method.Name);
      }
      try {
        return Wrap(method.ReturnType, target.Invoke(_target, plain));
      }
      catch (TargetInvocationException e) {
        throw e.InnerException;
      }
    }
  }
}
