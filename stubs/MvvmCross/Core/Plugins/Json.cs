// Stand-in for MvvmCross 5's Json plugin (MvvmCross.Plugins.Json): IMvxJsonConverter over System.Text.Json.
using System.Text.Json;
using MvvmCross.Platform;
using MvvmCross.Platform.Plugins;

namespace MvvmCross.Plugins.Json;

public interface IMvxJsonConverter
{
    T DeserializeObject<T>(string inputText);

    string SerializeObject(object toSerialise);
}

public class MvxJsonConverter : IMvxJsonConverter
{
    private static readonly JsonSerializerOptions Options = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };

    public T DeserializeObject<T>(string inputText) => JsonSerializer.Deserialize<T>(inputText, Options);

    public string SerializeObject(object toSerialise) => JsonSerializer.Serialize(toSerialise, Options);
}

public class PluginLoader : IMvxPluginLoader
{
    public static readonly PluginLoader Instance = new PluginLoader();

    public void EnsureLoaded() => Mvx.RegisterSingleton<IMvxJsonConverter>(new MvxJsonConverter());
}
