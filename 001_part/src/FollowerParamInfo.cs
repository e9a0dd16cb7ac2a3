/*
 * Pairs a follower name with a float evolution stage, both fixed at construction.
 */
using UnityEngine;

public class FollowerParamInfo {
	string name;
	float evo;

	public FollowerParamInfo(string name, float evo) {
		this.name = name;
		this.evo = evo;
	}

	// 이름
	public string Name {
		get { return name; }
	}

	// 진화단계
	public float Evo {
		get { return evo; }
	}
}
