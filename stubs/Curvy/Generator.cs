// Stand-in for Curvy's mesh generator, FluffyUnderware.Curvy.Generator (+ .Modules, .Shapes) (stubs/Curvy):
// a CurvyGenerator object holds modules (child objects) whose named slots are linked together; the
// modules keep their settings as plain state. Nothing is drawn here, so no mesh is built.
using System.Collections.Generic;
using UnityEngine;
using FluffyUnderware.Curvy.Shapes;

namespace FluffyUnderware.Curvy.Generator
{
    public enum CGKeepAspectMode { Off, ScaleU, ScaleV }
    public enum CGColliderEnum { None, Mesh, Concave, Box, Sphere, Capsule }

    public class CurvyGenerator : MonoBehaviour
    {
        readonly List<CGModule> mModules = new List<CGModule>();

        public bool AutoRefresh { get; set; }
        /// <summary>No mesh work to wait for: a generator is ready at once.</summary>
        public bool IsInitialized { get { return true; } }

        /// <summary>A new generator on a new GameObject.</summary>
        public static CurvyGenerator Create()
        {
            return new GameObject("Curvy Generator").AddComponent<CurvyGenerator>();
        }

        /// <summary>Adds a module of type T on a child object.</summary>
        public T AddModule<T>() where T : CGModule
        {
            GameObject go = new GameObject(typeof(T).Name);
            go.transform.SetParent(transform);
            T module = go.AddComponent<T>();
            mModules.Add(module);
            return module;
        }

        public List<T> FindModules<T>() where T : CGModule
        {
            List<T> found = new List<T>();
            foreach (CGModule m in mModules) if (m is T) found.Add((T)m);
            return found;
        }

        /// <summary>Regenerates the output; without a renderer there is nothing to build.</summary>
        public void Refresh() { }
    }

    public class CGModuleSlot
    {
        public readonly List<CGModuleSlot> LinkedSlots = new List<CGModuleSlot>();
    }

    public class CGModuleInputSlot : CGModuleSlot { }

    public class CGModuleOutputSlot : CGModuleSlot
    {
        public void LinkTo(CGModuleInputSlot input)
        {
            if (!LinkedSlots.Contains(input)) LinkedSlots.Add(input);
            if (!input.LinkedSlots.Contains(this)) input.LinkedSlots.Add(this);
        }
    }

    /// <summary>A generator module with its input and output slots by name.</summary>
    public abstract class CGModule : MonoBehaviour
    {
        readonly Dictionary<string, CGModuleInputSlot> mIn = new Dictionary<string, CGModuleInputSlot>();
        readonly Dictionary<string, CGModuleOutputSlot> mOut = new Dictionary<string, CGModuleOutputSlot>();

        public Dictionary<string, CGModuleInputSlot> InputByName { get { return mIn; } }
        public Dictionary<string, CGModuleOutputSlot> OutputByName { get { return mOut; } }

        protected CGModule(string[] inputs, string[] outputs)
        {
            foreach (string s in inputs) mIn[s] = new CGModuleInputSlot();
            foreach (string s in outputs) mOut[s] = new CGModuleOutputSlot();
        }
    }

    public class CGMaterialSettingsEx
    {
        public CGKeepAspectMode KeepAspect = CGKeepAspectMode.Off;
    }
}

namespace FluffyUnderware.Curvy.Generator.Modules
{
    /// <summary>The path source: a spline, or its part from StartCP to EndCP.</summary>
    public class InputSplinePath : CGModule
    {
        public InputSplinePath() : base(new string[0], new[] { "Path" }) { }
        public CurvySpline Spline { get; set; }
        public bool UseCache { get; set; }
        public CurvySplineSegment StartCP { get; set; }
        public CurvySplineSegment EndCP { get; set; }
    }

    /// <summary>The cross-section source: a shape kept by the module on a child object.</summary>
    public class InputSplineShape : CGModule
    {
        public InputSplineShape() : base(new string[0], new[] { "Shape" }) { }

        public T SetManagedShape<T>() where T : CurvyShape
        {
            GameObject go = new GameObject("Shape");
            go.transform.SetParent(transform);
            return go.AddComponent<T>();
        }
    }

    public class BuildShapeExtrusion : CGModule
    {
        public BuildShapeExtrusion() : base(new[] { "Path", "Cross" }, new[] { "Volume" }) { }
        public bool Optimize { get; set; }
    }

    public class BuildVolumeMesh : CGModule
    {
        readonly List<CGMaterialSettingsEx> mMaterials = new List<CGMaterialSettingsEx> { new CGMaterialSettingsEx() };

        public BuildVolumeMesh() : base(new[] { "Volume" }, new[] { "VMesh" }) { }
        public bool Split { get; set; }
        public List<CGMaterialSettingsEx> MaterialSetttings { get { return mMaterials; } }

        public void SetMaterial(int index, Material mat)
        {
            while (mMaterials.Count <= index) mMaterials.Add(new CGMaterialSettingsEx());
        }
    }

    public class CreateMesh : CGModule
    {
        public CreateMesh() : base(new[] { "VMesh" }, new string[0]) { }
        public CGColliderEnum Collider { get; set; }
        public UnityEngine.Rendering.ShadowCastingMode CastShadows { get; set; }
        public bool ReceiveShadows { get; set; }
    }
}

namespace FluffyUnderware.Curvy.Shapes
{
    /// <summary>A cross-section shape.</summary>
    public abstract class CurvyShape : MonoBehaviour { }

    public class CSRectangle : CurvyShape
    {
        public float Width = 1;
        public float Height = 1;
    }
}
