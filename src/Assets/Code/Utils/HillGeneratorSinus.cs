/*
 * Hill curve built from sine waves weighted by Perlin noise, with a steep upward ramp left of the
 * origin.
 */
using System;
using Smooth;
using UnityEngine;

namespace Assets.Code.Utils {
	public class HillGeneratorSinus : HillGeneratorBase {

        public Vector3[] vars;

        public override double hillFunction(double x) {
	        double ret = 0;

	        for (int i = 0; i < vars.Length; i++) {
		        ret += Math.Sin(x * vars[i].x) * Mathf.PerlinNoise((float) x, vars[i].y) * vars[i].z;
	        }

	        if (x < 0) {
		        // For example x = -2 adds 40 before the y scale is applied.
		        ret += -x * 20;
	        }
	        
	        return ret;
        }		
	}
}
