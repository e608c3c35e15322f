/*
 * Pushes global wind settings into the shared windy material every frame, so every sprite using it
 * sways with the same speed, strength, side wave, amplitude and direction. Awake stores this
 * component as the static instance and caches the shader property IDs.
 */
using UnityEngine;

namespace Assets
{
	public class WindySpriteManager : MonoBehaviour
	{
		public static WindySpriteManager instance;

		public float speed = 3;
		public float constantStrength = 0;
		public float sideWave = 1;
		public float amplitude = 1;
		public Vector3 windDirection = new Vector3(1, 0, 0);
		private int idSpeed;
		private int idConstantStrength;
		private int idSideWave;
		private int idAmplitude;
		private int idWindDirection;

		internal void Awake()
		{
			instance = this;
			idSpeed = Shader.PropertyToID("_speed");
			idConstantStrength = Shader.PropertyToID("_constantStrength");
			idSideWave = Shader.PropertyToID("_sideWave");
			idAmplitude = Shader.PropertyToID("_amplitude");
			idWindDirection = Shader.PropertyToID("_windDirection");
		}

		internal void Update()
		{
			// The property IDs come from Awake, so Update relies on Awake having run. Fetching the
			// material here also creates it if no mesh has asked for it yet.
			var defaultMaterial = WindySpriteHelper.getDefaultMaterial();
			defaultMaterial.SetFloat(idSpeed, speed);
			defaultMaterial.SetFloat(idConstantStrength, constantStrength);
			defaultMaterial.SetFloat(idSideWave, sideWave);
			defaultMaterial.SetFloat(idAmplitude, amplitude);
			defaultMaterial.SetVector(idWindDirection, windDirection);
		}
	}
}
