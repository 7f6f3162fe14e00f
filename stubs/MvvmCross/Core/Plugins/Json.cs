// Stand-in for MvvmCross 5's Json plugin (MvvmCross.Plugins.Json): IMvxJsonConverter over Newtonsoft.Json.
using System;
using System.IO;
using MvvmCross.Platform;
using MvvmCross.Platform.Plugins;
using Newtonsoft.Json;

namespace MvvmCross.Plugins.Json
{
    public interface IMvxJsonConverter
    {
        T DeserializeObject<T>(string inputText);

        string SerializeObject(object toSerialise);

        object DeserializeObject(Type type, string inputText);

        T DeserializeObject<T>(Stream stream);
    }

    public class MvxJsonConverter : IMvxJsonConverter
    {
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ReferenceLoopHandling = ReferenceLoopHandling.Serialize,
            DateFormatHandling = DateFormatHandling.IsoDateFormat,
            NullValueHandling = NullValueHandling.Include
        };

        public T DeserializeObject<T>(string inputText) => JsonConvert.DeserializeObject<T>(inputText, Settings);

        public string SerializeObject(object toSerialise) => JsonConvert.SerializeObject(toSerialise, Formatting.None, Settings);

        public object DeserializeObject(Type type, string inputText) => JsonConvert.DeserializeObject(inputText, type, Settings);

        public T DeserializeObject<T>(Stream stream)
        {
            using (var reader = new StreamReader(stream))
            using (var jsonReader = new JsonTextReader(reader))
            {
                return JsonSerializer.Create(Settings).Deserialize<T>(jsonReader);
            }
        }
    }

    public class PluginLoader : IMvxPluginLoader
    {
        public static readonly PluginLoader Instance = new PluginLoader();

        public void EnsureLoaded()
        {
            if (!Mvx.CanResolve<IMvxJsonConverter>())
            {
                Mvx.RegisterSingleton<IMvxJsonConverter>(new MvxJsonConverter());
            }
        }
    }
}
