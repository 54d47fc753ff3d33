using System.Runtime.CompilerServices;

// 018 builds on the zone mediator (ModelMediator: internal constructor and InternalDispose) for its presenter view models.
[assembly: InternalsVisibleTo("WelmeLio.Core.WPFGUI")]
