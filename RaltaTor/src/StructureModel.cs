/*
 * Holds a structure's ID, display colour and triangle mesh, used to match, colour and slice
 * outlines when plotting.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

using CYNOTEC.TPS.Common.Model.API;
using CYNOTEC.TPS.Common.Model.Types;

namespace RaltaTor
{
    // Class: StructureModel
    public class StructureModel
    {
        public string ID {get;set;}
        public System.Windows.Media.Color Color {get;set;}
        public MeshGeometry3D points {get;set;}
    }
}
