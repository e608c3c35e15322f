/*
 * Hands out one modified copy per base material and modification value, so equal requests share a
 * single instance and modify runs once per copy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Code.Utils {
	public class MaterialCache<A> {
		readonly List<MatEntry> list = new List<MatEntry>();
		readonly Act<Material, A> modify;

		public MaterialCache(Act<Material, A> modify) {
			this.modify = modify;
		}

		public Material add(Material baseMat, A modification) {
			int baseMatId = baseMat.GetInstanceID();
			foreach (MatEntry entry in list) {
				// Matches by a linear scan on the base material's instance id and the
				// modification's Equals.
				if(entry.baseMatId == baseMatId && entry.modification.Equals(modification)) {
					return entry.modifiedMat;
				}
			}
			MatEntry me = new MatEntry();
			me.baseMatId = baseMatId;
			me.modification = modification;
			Material mat = new Material(baseMat);
			// Copies are hidden and not saved with the scene; the list keeps them for the cache's
			// lifetime.
			mat.hideFlags = HideFlags.HideAndDontSave;
			mat.name = baseMat.name + " (Cached)";
			modify(mat, modification);
			me.modifiedMat = mat;
			list.Add(me);
			return me.modifiedMat;
		}

		class MatEntry {
			public int baseMatId;
			public Material modifiedMat;
			public A modification;
		}
	}
}
