/*
 * Message and Reply have private constructors, so their shared Empty instances are the only
 * values. ActionSimple is an IAsynAction over those types; its subclasses supply Execute and may
 * override Initialise.
 */
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Architecture.AsyncWorker;

namespace WelmeLio.Core.Architecture.Specific
{
	public class Message : IParameter
	{
		private static readonly Message		s_messageEmpty = new Message();

		public static Message				Empty		=> s_messageEmpty;

		private Message()
		{	}
	}

	public class Reply
	{
		private static readonly Reply	s_replyEmpty = new Reply();

		public static Reply				Empty		=> s_replyEmpty;

		private Reply()
		{	}
	}

	public abstract class ActionSimple
		: IAsynAction<Message, Reply>
	{
		public void Abandon() {}

		public abstract void Execute(Monitor<Message, Reply> monitor);

		public virtual void Initialise(Monitor<Message, Reply> monitor) { }
	}
}
