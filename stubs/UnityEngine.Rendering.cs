// Stand-in for the engine's rendering types: Camera, Light, RenderSettings, Material, MaterialPropertyBlock,
// renderers, textures, sprites, QualitySettings and UnityEngine.Rendering.RenderPipelineAsset. Nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A camera; it keeps its viewport rect and casts rays from its transform.</summary>
    public class Camera : Behaviour
    {
        public Rect rect = new Rect(0f, 0f, 1f, 1f);

        /// <summary>The first enabled camera on an active object tagged "MainCamera", or null.</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera camera in FindObjectsOfType<Camera>())
                {
                    if (camera.isActiveAndEnabled && camera.CompareTag("MainCamera"))
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        /// <summary>A ray from the camera position; the viewport centre (0.5, 0.5) looks straight forward.</summary>
        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 direction = transform.TransformDirection(new Vector3(position.x - 0.5f, position.y - 0.5f, 1f));
            return new Ray(transform.position, direction.normalized);
        }
    }

    public class Light : Behaviour
    {
        public Color color = Color.white;
        public float intensity = 1f;
    }

    public static class RenderSettings
    {
        public static Color ambientSkyColor;
        public static Color ambientEquatorColor;
        /// <summary>Starts as a blank material, so scripts can set skybox properties in any scene.</summary>
        public static Material skybox = new Material { name = "Skybox" };
    }

    /// <summary>Named shader values shared by Material and MaterialPropertyBlock.</summary>
    internal sealed class ShaderValues
    {
        internal readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        internal readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        internal readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        internal void CopyFrom(ShaderValues source)
        {
            Clear();
            if (source == null)
            {
                return;
            }
            foreach (var pair in source.colors) colors[pair.Key] = pair.Value;
            foreach (var pair in source.floats) floats[pair.Key] = pair.Value;
            foreach (var pair in source.textures) textures[pair.Key] = pair.Value;
        }

        internal void Clear()
        {
            colors.Clear();
            floats.Clear();
            textures.Clear();
        }

        internal static T Get<T>(Dictionary<string, T> values, string name)
        {
            T value;
            return values.TryGetValue(name, out value) ? value : default(T);
        }
    }

    /// <summary>Stores shader values by name. Host placeholder: <c>new Material { name = "..." }</c>.</summary>
    public class Material : Object
    {
        internal readonly ShaderValues values = new ShaderValues();

        public Material()
        {
        }

        public Material(Material source)
        {
            name = source.name;
            values.CopyFrom(source.values);
        }

        /// <summary>The "_BaseColor" value.</summary>
        public Color color { get => GetColor("_BaseColor"); set => SetColor("_BaseColor", value); }
        /// <summary>The "_BaseMap" texture.</summary>
        public Texture mainTexture { get => GetTexture("_BaseMap"); set => SetTexture("_BaseMap", value); }

        public void SetColor(string name, Color value) { values.colors[name] = value; }
        public Color GetColor(string name) { return ShaderValues.Get(values.colors, name); }
        public void SetFloat(string name, float value) { values.floats[name] = value; }
        public float GetFloat(string name) { return ShaderValues.Get(values.floats, name); }
        public void SetTexture(string name, Texture value) { values.textures[name] = value; }
        public Texture GetTexture(string name) { return ShaderValues.Get(values.textures, name); }
    }

    /// <summary>Per-renderer overrides of material values.</summary>
    public sealed class MaterialPropertyBlock
    {
        internal readonly ShaderValues values = new ShaderValues();

        public void SetColor(string name, Color value) { values.colors[name] = value; }
        public Color GetColor(string name) { return ShaderValues.Get(values.colors, name); }
        public void SetFloat(string name, float value) { values.floats[name] = value; }
        public float GetFloat(string name) { return ShaderValues.Get(values.floats, name); }
        public void SetTexture(string name, Texture value) { values.textures[name] = value; }
        public Texture GetTexture(string name) { return ShaderValues.Get(values.textures, name); }
        public void Clear() { values.Clear(); }
    }

    /// <summary>
    /// Holds the materials and property blocks of a mesh. The host fills <see cref="sharedMaterials"/>.
    /// </summary>
    public class Renderer : Component
    {
        private const int WholeRenderer = -1;

        public bool enabled { get; set; } = true;

        private Material[] _materials = new Material[0];
        private readonly HashSet<Material> _ownMaterials = new HashSet<Material>();
        private readonly Dictionary<int, ShaderValues> _blocks = new Dictionary<int, ShaderValues>();

        public Material[] sharedMaterials
        {
            get => (Material[])_materials.Clone();
            set => _materials = value == null ? new Material[0] : (Material[])value.Clone();
        }

        public Material sharedMaterial
        {
            get => _materials.Length > 0 ? _materials[0] : null;
            set => SetFirst(value);
        }

        /// <summary>
        /// This renderer's own copies: the first read replaces each shared material with a copy. Changing the
        /// returned array needs an assignment back.
        /// </summary>
        public Material[] materials
        {
            get
            {
                for (int i = 0; i < _materials.Length; i++)
                {
                    if (_materials[i] != null && !_ownMaterials.Contains(_materials[i]))
                    {
                        var copy = new Material(_materials[i]);
                        copy.name = _materials[i].name + " (Instance)";
                        _ownMaterials.Add(copy);
                        _materials[i] = copy;
                    }
                }
                return (Material[])_materials.Clone();
            }
            set => sharedMaterials = value;
        }

        public Material material
        {
            get
            {
                Material[] own = materials;
                return own.Length > 0 ? own[0] : null;
            }
            set => SetFirst(value);
        }

        private void SetFirst(Material value)
        {
            if (_materials.Length == 0)
            {
                _materials = new Material[1];
            }
            _materials[0] = value;
        }

        public void GetPropertyBlock(MaterialPropertyBlock properties) { GetPropertyBlock(properties, WholeRenderer); }
        public void SetPropertyBlock(MaterialPropertyBlock properties) { SetPropertyBlock(properties, WholeRenderer); }

        /// <summary>Replaces the block's values with those stored for the material slot.</summary>
        public void GetPropertyBlock(MaterialPropertyBlock properties, int materialIndex)
        {
            ShaderValues stored;
            _blocks.TryGetValue(materialIndex, out stored);
            properties.values.CopyFrom(stored);
        }

        /// <summary>Stores a copy of the block's values for the material slot; null clears them.</summary>
        public void SetPropertyBlock(MaterialPropertyBlock properties, int materialIndex)
        {
            if (properties == null)
            {
                _blocks.Remove(materialIndex);
                return;
            }
            var stored = new ShaderValues();
            stored.CopyFrom(properties.values);
            _blocks[materialIndex] = stored;
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    /// <summary>Host placeholder: <c>new Texture2D(w, h) { name = "..." }</c>.</summary>
    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    /// <summary>Host placeholder: <c>new Sprite { name = "..." }</c>; it comes with a blank 1x1 texture.</summary>
    public class Sprite : Object
    {
        public Texture2D texture { get; set; } = new Texture2D(1, 1);
    }

    public static class QualitySettings
    {
        private static int _level;

        public static UnityEngine.Rendering.RenderPipelineAsset renderPipeline { get; set; }

        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) { _level = index; }
        public static int GetQualityLevel() { return _level; }
    }
}

namespace UnityEngine.Rendering
{
    /// <summary>A render pipeline settings asset; it only carries its name here.</summary>
    public class RenderPipelineAsset : ScriptableObject
    {
    }
}
