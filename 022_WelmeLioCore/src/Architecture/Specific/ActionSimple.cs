/*
 * Base for asynchronous actions that exchange Message and Reply: subclasses supply Execute,
 * Initialise may be overridden, and Abandon does nothing.
 */
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;

namespace WelmeLio.Core.Architecture.Specific
{
    public abstract class ActionSimple
        : IAsynAction<Message, Reply>
    {
        public abstract void Execute(Monitor<Message, Reply> monitor);

        public virtual void Initialise(Monitor<Message, Reply> monitor)
        {
        }

        public void Abandon()
        {
        }
    }
}
