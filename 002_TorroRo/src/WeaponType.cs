using UnityEngine;

namespace TorroRo
{
	/// <summary>
	/// Weapon type.
	/// </summary>
	public enum WeaponType
	{
		/// <summary>
		/// The long sword.
		/// </summary>
		LongSword_1,
		/// <summary>
		/// The claymore.
		/// </summary>
		Claymore_2,
		/// <summary>
		/// The lance.
		/// </summary>
		Lance_3,
		/// <summary>
		/// The two sword.
		/// </summary>
		TwoSword_4,
		/// <summary>
		/// The two dagger.
		/// </summary>
		TwoDagger_5,
		/// <summary>
		/// The gun.
		/// </summary>
		Gun_6,
		/// <summary>
		/// The magic book.
		/// </summary>
		MagicBook_7,
		/// <summary>
		/// The staff.
		/// </summary>
		Staff_8,
		/// <summary>
		/// The rod.
		/// </summary>
		Rod_9,
		/// <summary>
		/// The monster.
		/// </summary>
		Monster_99,
		/// <summary>
		/// The suffixes are not the values; LongSword_1 is 0 and Monster_99 is 9. Hand and None
		/// follow implicitly as 10 and 11.
		/// </summary>
		Hand, None
	}
}
