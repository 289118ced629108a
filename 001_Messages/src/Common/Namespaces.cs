// Namespaces that files of the client import and that hold nothing they use.

namespace RaldaZa.Properties
{
}

namespace RaldaZa.Helpers
{
}

namespace StyleCop
{
}
