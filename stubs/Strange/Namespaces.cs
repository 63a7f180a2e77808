// Stand-in for the StrangeIoC namespaces that the code imports without using anything from them
// (StrangeIoC): mediation, context, implicit binding and the event dispatcher.
namespace strange.extensions.mediation.impl
{
}

namespace strange.extensions.context.api
{
}

namespace strange.extensions.implicitBind.api
{
}

namespace strange.extensions.dispatcher.eventdispatcher.api
{
}
