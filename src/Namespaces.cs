// Namespaces that the code opens with `using` and that hold nothing it uses.
namespace ZingUpplus { }
namespace Assets.Scripts.Domain { }
