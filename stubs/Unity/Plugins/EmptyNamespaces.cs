// Placeholders for namespaces the app imports but uses nothing from (UnityEngine.U2D, UnityEngine.iOS,
// UnityEngine.Analytics): a namespace with no type is not emitted, so each holds one internal type. Not Unity's code.
namespace UnityEngine.U2D { internal static class Placeholder { } }
namespace UnityEngine.iOS { internal static class Placeholder { } }
namespace UnityEngine.Analytics { internal static class Placeholder { } }
