using System.Runtime.CompilerServices;

// 023 builds on the AsyncWorker classes compiled here (Monitor, ITaskDispatch, MessageTemplateResolver).
[assembly: InternalsVisibleTo("WelmeLio.Core.Architecture")]
