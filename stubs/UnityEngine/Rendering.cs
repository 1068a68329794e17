// Plain stand-in for the Unity engine's renderers, materials, shaders and meshes: values held, nothing drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// A shader known only by its name.
    /// </summary>
    public class Shader : Object
    {
        private Shader(string name)
        {
            this.name = name;
        }

        /// <summary>
        /// A shader of that name: the stand-in knows every name.
        /// </summary>
        public static Shader Find(string name)
        {
            return new Shader(name);
        }
    }

    /// <summary>
    /// A shader with named colors and textures.
    /// </summary>
    public class Material : Object
    {
        private Dictionary<string, Color> _colors = new Dictionary<string, Color>();
        private Dictionary<string, Texture> _textures = new Dictionary<string, Texture>();

        public Shader shader;

        /// <summary>
        /// A material of that shader, with a white "_Color".
        /// </summary>
        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader != null ? shader.name : "";
            _colors["_Color"] = Color.white;
        }

        /// <summary>
        /// A copy of the source's shader and properties.
        /// </summary>
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            _colors = new Dictionary<string, Color>(source._colors);
            _textures = new Dictionary<string, Texture>(source._textures);
        }

        /// <summary>
        /// The "_Color" property.
        /// </summary>
        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public Color GetColor(string propertyName)
        {
            Color value;
            return _colors.TryGetValue(propertyName, out value) ? value : new Color(0f, 0f, 0f, 0f);
        }

        public void SetColor(string propertyName, Color color)
        {
            _colors[propertyName] = color;
        }

        public Texture GetTexture(string propertyName)
        {
            Texture value;
            return _textures.TryGetValue(propertyName, out value) ? value : null;
        }

        public void SetTexture(string propertyName, Texture texture)
        {
            _textures[propertyName] = texture;
        }
    }

    /// <summary>
    /// Draws an object: holds its material and switches.
    /// </summary>
    public class Renderer : Component
    {
        private Material _material;
        private bool _ownsMaterial;

        public bool enabled = true;

        /// <summary>
        /// The material shared with other renderers.
        /// </summary>
        public Material sharedMaterial
        {
            get { return _material; }
            set
            {
                _material = value;
                _ownsMaterial = false;
            }
        }

        /// <summary>
        /// This renderer's own material: the first read copies the shared one (a blank one when there is none).
        /// </summary>
        public Material material
        {
            get
            {
                if (!_ownsMaterial)
                {
                    _material = _material != null ? new Material(_material) : new Material(Shader.Find("Diffuse"));
                    _ownsMaterial = true;
                }
                return _material;
            }
            set
            {
                _material = value;
                _ownsMaterial = true;
            }
        }

        protected internal override void OnCloned()
        {
            _ownsMaterial = false;
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    /// <summary>
    /// A mesh: only its vertices.
    /// </summary>
    public class Mesh : Object
    {
        private Vector3[] _vertices = new Vector3[0];

        /// <summary>
        /// A copy of the vertices, as in Unity; set replaces them.
        /// </summary>
        public Vector3[] vertices
        {
            get { return (Vector3[])_vertices.Clone(); }
            set { _vertices = value != null ? (Vector3[])value.Clone() : new Vector3[0]; }
        }

        /// <summary>
        /// Replaces the vertices with those of the meshes, each moved by its matrix when useMatrices.
        /// </summary>
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes = true, bool useMatrices = true)
        {
            List<Vector3> all = new List<Vector3>();
            foreach (CombineInstance c in combine)
            {
                foreach (Vector3 v in c.mesh != null ? c.mesh._vertices : new Vector3[0])
                {
                    all.Add(useMatrices ? c.transform.MultiplyPoint3x4(v) : v);
                }
            }
            _vertices = all.ToArray();
        }
    }

    /// <summary>
    /// Holds the mesh of an object.
    /// </summary>
    public class MeshFilter : Component
    {
        public Mesh sharedMesh;

        public Mesh mesh
        {
            get { return sharedMesh; }
            set { sharedMesh = value; }
        }
    }

    /// <summary>
    /// One mesh to merge with Mesh.CombineMeshes.
    /// </summary>
    public struct CombineInstance
    {
        public Mesh mesh;
        public Matrix4x4 transform;
    }
}
