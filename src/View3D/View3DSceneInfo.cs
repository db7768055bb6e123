using System;
using System.Collections.Generic;
using Weltalor.Misc;

namespace Weltalor.View3D
{
    /// <summary>
    /// Serializable description of one 3D scene, holding shapes as lists of strings.
    /// </summary>
    [Serializable]
    public class View3DSceneInfo
    {
        public string Name;
        public List<List<string>> Pyramids = new List<List<string>>();
        public List<List<string>> Prisms = new List<List<string>>();

        /// <summary>
        /// One pen shared by all Segments, unlike pyramids and prisms, which get one pen each.
        /// </summary>
        public PenSpecs PenSegments;
        /// <summary>
        /// Must stay index-aligned with Pyramids, one pen per pyramid.
        /// </summary>
        public List<PenSpecs> PyramidPens = new List<PenSpecs>();
        //for each object from Pyramids -- there is Pen
        public List<PenSpecs> PrismPens = new List<PenSpecs>();
        //for each object from Prisms -- there is Pen

        public List<List<string>> Segments = new List<List<string>>();

        /// <summary>
        /// Parameterless constructor kept for serializers that need one.
        /// </summary>
        public View3DSceneInfo()
        { }
        public View3DSceneInfo(string name)
        {
            this.Name = name;
        }
    }
}
