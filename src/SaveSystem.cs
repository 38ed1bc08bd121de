using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

/// <summary>
/// Stores one object per name as a JSON file under Application.persistentDataPath. The file keeps
/// the object's type, so Load gives back the same class.
/// </summary>
public static class SaveSystem
{
    static readonly JsonSerializerSettings SETTINGS = new JsonSerializerSettings
    {
        TypeNameHandling = TypeNameHandling.Auto,
        ContractResolver = new EngineFieldResolver(),
        Formatting = Formatting.Indented
    };

    static string GetPath(string name)
    {
        return Path.Combine(UnityEngine.Application.persistentDataPath, name + ".json");
    }

    public static void Save(string name, object data)
    {
        // Declared as object so the root is written with its type name.
        string json = JsonConvert.SerializeObject(data, typeof(object), SETTINGS);
        File.WriteAllText(GetPath(name), json);
    }

    /// <summary>
    /// Returns null when there is no file or it cannot be read.
    /// </summary>
    public static object Load(string name)
    {
        string path = GetPath(name);
        if (!File.Exists(path))
            return null;

        try
        {
            return JsonConvert.DeserializeObject<object>(File.ReadAllText(path), SETTINGS);
        }
        catch (Exception e) when (e is JsonException || e is IOException)
        {
            UnityEngine.Debug.LogWarning("Cannot read save " + name + ": " + e.Message);
            return null;
        }
    }

    public static void Delete(string name)
    {
        string path = GetPath(name);
        if (File.Exists(path))
            File.Delete(path);
    }

    /// <summary>
    /// Picks the members the engine would: public fields and [SerializeField] ones, never
    /// properties. Classes without a parameterless constructor are created blank, so a field
    /// missing from an old file stays at its default.
    /// </summary>
    class EngineFieldResolver : DefaultContractResolver
    {
        protected override List<MemberInfo> GetSerializableMembers(Type objectType)
        {
            List<MemberInfo> members = new List<MemberInfo>();
            for (Type type = objectType; type != null && type != typeof(object); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public |
                    BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsInitOnly || field.IsNotSerialized)
                        continue;
                    if (field.IsPublic || field.IsDefined(typeof(UnityEngine.SerializeField), true))
                        members.Add(field);
                }
            }
            return members;
        }

        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            JsonProperty property = base.CreateProperty(member, memberSerialization);
            property.Readable = true;
            property.Writable = true;
            return property;
        }

        protected override JsonObjectContract CreateObjectContract(Type objectType)
        {
            JsonObjectContract contract = base.CreateObjectContract(objectType);
            if (!objectType.IsValueType && !objectType.IsAbstract && objectType.GetConstructor(Type.EmptyTypes) == null)
            {
                contract.DefaultCreator = () => RuntimeHelpers.GetUninitializedObject(objectType);
                contract.DefaultCreatorNonPublic = false;
            }
            return contract;
        }
    }
}
