/*
 * Background thread over an executor of monitored tasks that adds only a reference to its owning
 * execution context; the internal constructor limits creation to this assembly.
 */
using WelmeLio.Core.Architecture.Threading.Background;
using WelmeLio.Core.Architecture.Threading.Executor;

namespace WelmeLio.ApplicationCore.Common.Maintenance
{
  //=============
  public class Operator : ThreadBackground<ExecutorThread<TaskMonitored>> 
  { 
    //=============
    
    //------------
    private
    ExecutionContextCommon m_ecfOwner;
    //------------

    //------------
    internal Operator(ExecutionContextCommon ecfOwner)
    {
      m_ecfOwner = ecfOwner;
    } // Operator
    
    //============
  } // Operator
  //============
}
