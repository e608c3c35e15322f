/*
 * Contract for objects that own a generated Mesh and its MeshFilter and rebuild it on request,
 * with aFullBuild choosing a full build.
 */
using UnityEngine;

#pragma warning disable 0219

namespace Ferr {
  public interface IProceduralMesh {
    /// <summary>
    /// The mesh data.
    /// </summary>
    Mesh MeshData { get; }

    /// <summary>
    /// The filter on this object.
    /// </summary>
    MeshFilter MeshFilter { get; }

    /// <summary>
    /// Build this mesh.
    /// </summary>
    void Build(bool aFullBuild);
  }
}
