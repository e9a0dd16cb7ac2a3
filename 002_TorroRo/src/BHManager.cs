/*
 * Turns parallel inspector arrays into two scene-name lookups, a material pair and a type name per
 * scene, reachable through the static my instance after Awake.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TorroRo
{
	[System.Serializable]
	[AddComponentMenu("category_LW/SevenKingdom/BHManager")]
	public class BHManager : MonoBehaviour 
	{
		public static BHManager my;
		
		public string[] typeName;
		public string[] sceneNames;
		public Material[] materials;
		[SerializeField]
		public Dictionary<string, List<Material> > materialsDic;
		public Dictionary<string, string > typeDic;

		private bool isStart = false;

		private void Awake()
		{
			my = this;

			materialsDic = new Dictionary<string, List<Material>>();
			typeDic = new Dictionary<string, string>();

			for (int i = 0; i < sceneNames.Length; i++ )
			{
				// Scene i takes materials 2i and 2i+1, so scene 1 gets entries 2 and 3; a scene
				// with either entry null is left out of both dictionaries.
				if (materials[i*2] != null && materials[i*2+1] != null)
				{
					materialsDic.Add(sceneNames[i], new List<Material>());
					materialsDic[sceneNames[i]].Add(materials[i * 2]);
					materialsDic[sceneNames[i]].Add(materials[i * 2 + 1]);
					typeDic.Add(sceneNames[i], typeName[i]);
				}
			}

			sceneNames = null;
			typeName = null;
			materials = null;
			isStart = true;
		}
	}
}
