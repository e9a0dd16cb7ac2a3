using UnityEngine;
using System;

namespace TorroRo
{
	/// <summary>
	/// Camera move information.
	/// </summary>
	[Serializable]
	public class cameraMoveInfo
	{
		/// <summary>
		/// The time.
		/// </summary>
		[SerializeField]
		private float time;
		/// <summary>
		/// Gets or sets the time.
		/// </summary>
		/// <value>
		/// The time.
		/// </value>
		public float Time
		{
			get
			{
				return time;
			}
			set
			{
				time = value;
			}
		}

		/// <summary>
		/// The position.
		/// </summary>
		[SerializeField]
		private Vector3 pos;
		/// <summary>
		/// Gets or sets the position.
		/// </summary>
		/// <value>
		/// The position.
		/// </value>
		public Vector3 Pos	
		{
			get
			{
				return pos;
			}
			set
			{
				pos = value;
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="cameraMoveInfo"/> class.
		/// </summary>
		/// <param name='time'>
		/// Time.
		/// </param>
		/// <param name='v3'>
		/// V3.
		/// </param>
		public cameraMoveInfo(float time, Vector3 v3)
		{
			// Payload sent with messageCameraMove and rangeSkillObjectMoveEvent. SendMessage
			// carries only one argument, so time and position travel together.
			this.time = time;
			pos = v3;
		}
	}

	/// <summary>
	/// Shake level.
	/// </summary>
	[Serializable]
	public class ShakeLevel
	{
		/// <summary>
		/// Sent with messageCameraShake, which bundles strength and duration into one SendMessage
		/// argument.
		/// </summary>
		[SerializeField]
		private float shakeValue;
		/// <summary>
		/// Gets or sets the shake value.
		/// </summary>
		/// <value>
		/// The shake value.
		/// </value>
		public float ShakeValue
		{
			get
			{
				return shakeValue;
			}
			set
			{
				shakeValue = value;
			}
		}



		[SerializeField]
		private float shakeTime;
		/// <summary>
		/// Gets or sets the shake time.
		/// </summary>
		/// <value>
		/// The shake time.
		/// </value>
		public float ShakeTime
		{
			get
			{
				return shakeTime;
			}
			set
			{
				shakeTime = value;
			}
		}


		/// <summary>
		/// Initializes a new instance of the <see cref="ShakeLevel"/> class.
		/// </summary>
		/// <param name='value'>
		/// Value.
		/// </param>
		/// <param name='time'>
		/// Time.
		/// </param>
		public ShakeLevel(float value = 1, float time = 1)
		{
			// Constructing with no arguments gives 1 for both values.
			shakeValue = value;
			shakeTime = time;
		}
	}
}
