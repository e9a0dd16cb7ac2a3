/*
 * Holds an index string, an effect code and a trigger rate, all set once in the constructor and
 * exposed only through getters.
 */
using UnityEngine;

public class AttackEffect {
	string index;
	int effectCode;
	float prate;

	public AttackEffect(string index, int effectCode, float prate) {
		this.index = index;
		this.effectCode = effectCode;
		this.prate = prate;
	}

	// 인덱스 번호
	public string Index {
		get { return index; }
	}
	// 이펙트 번호
	public int EffectCode {
		get { return effectCode; }
	}
	// 발동 확률
	public float Prate {
		get { return prate; }
	}
}
