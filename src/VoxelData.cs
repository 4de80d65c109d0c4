/*
 * A box grid of voxel materials, null where empty, with an offset. get gives null outside the
 * grid, so is_surface counts every edge cell as surface, and also any cell beside an empty one.
 */
using UnityEngine;

public class VoxelData : MonoBehaviour {
	public int x_size;
	public int y_size;
	public int z_size;
	public float x_offset;
	public float y_offset;
	public float z_offset;
	/// <summary>
	/// Material of each voxel, null for empty, at x + y*x_size + z*x_size*y_size.
	/// </summary>
	public Material[] voxels;
	
	public Material get(int x, int y, int z) {
		if (x < 0 || y < 0 || z < 0 || x >= x_size || y >= y_size || z >= z_size) return null;
		return voxels[x + y*x_size + z*x_size*y_size];
	}
	
	public bool is_surface(int x, int y, int z) {
		return get(x-1, y, z) == null || get(x+1, y, z) == null ||
			get(x, y-1, z) == null || get(x, y+1, z) == null ||
			get(x, y, z-1) == null || get(x, y, z+1) == null;
	}
}
