namespace WelmeLio.Core.Common;

/// <summary>
/// Delegate used for FastObjectCreation
/// </summary>
/// <returns></returns>
public delegate object FastCreateInstanceHandler();

/// <summary>
/// Delegate used for FastMethodInvoker
/// </summary>
/// <param name="target"></param>
/// <param name="parameters"></param>
/// <returns></returns>
public delegate object FastInvokeHandler(object target, object[] parameters);

/// <summary>
/// Delegate used for FastPropertyInvoker or FastFieldInvoker
/// </summary>
/// <param name="target"></param>
/// <returns></returns>
public delegate object FastPropertyGetHandler(object target);

/// <summary>
/// Delegate used for FastPropertyInvoker or FastFieldInvoker
/// </summary>
/// <param name="target"></param>
/// <param name="parameter"></param>
public delegate void FastPropertySetHandler(object target, object parameter);
