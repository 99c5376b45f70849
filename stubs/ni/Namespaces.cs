// Stand-in for framework namespaces that the scripts import but take nothing from: a namespace exists in C# only with a type in it.

namespace Scheduling
{
	internal static class NamespaceMarker
	{
	}
}

namespace ni.ai.behavior3.engine
{
	internal static class NamespaceMarker
	{
	}
}

namespace ni.display.resolution
{
	internal static class NamespaceMarker
	{
	}
}

namespace ni.game.based.mesh
{
	internal static class NamespaceMarker
	{
	}
}

namespace ni.game.logic.craft.ui
{
	internal static class NamespaceMarker
	{
	}
}

namespace ni.game.logic.tools.flight.events
{
	internal static class NamespaceMarker
	{
	}
}

namespace ni.game.particles
{
	internal static class NamespaceMarker
	{
	}
}

namespace ni.game.resources
{
	internal static class NamespaceMarker
	{
	}
}

namespace ni.game.ui
{
	internal static class NamespaceMarker
	{
	}
}

namespace ni.services.controllers
{
	internal static class NamespaceMarker
	{
	}
}

namespace ni.tasks
{
	internal static class NamespaceMarker
	{
	}
}

namespace ni.ui.button
{
	internal static class NamespaceMarker
	{
	}
}

namespace ni.ui.window
{
	internal static class NamespaceMarker
	{
	}
}

namespace ni.utils.config
{
	internal static class NamespaceMarker
	{
	}
}

namespace ni.utils.disptasking
{
	internal static class NamespaceMarker
	{
	}
}

namespace ni.utils.os
{
	internal static class NamespaceMarker
	{
	}
}

namespace ni.utils.pixels
{
	internal static class NamespaceMarker
	{
	}
}

namespace ni.utils.xml
{
	internal static class NamespaceMarker
	{
	}
}
