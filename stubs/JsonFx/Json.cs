// Stand-in for JsonFx.Json: the game only names the namespace (using JsonFx.Json;), nothing in it is called.
namespace JsonFx.Json
{
    // 네임스페이스는 타입이 하나라도 있어야 어셈블리에 남는다.
    internal static class JsonFxNamespace { }
}
