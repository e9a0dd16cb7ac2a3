using UnityEngine;


namespace TorroRo
{
    [AddComponentMenu("category_LW/SevenKingdom/SkillObjectSupport")]
    public class SkillObjectSupport : MonoBehaviour
    {
        /// <summary>
        /// Serialized and exposed through Time, but not read anywhere in this component.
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

        [SerializeField]
        private string aniName;
        /// <summary>
        /// Gets or sets the name of the ani.
        /// </summary>
        /// <value>
        /// The name of the ani.
        /// </value>
        public string AniName
        {
            get
            {
                return aniName;
            }

            set
            {
                aniName = value;
            }
        }

        /// <summary>
        /// Fires the skill object end.
        /// </summary>
        private void fireSkillObjectEnd()
        {
            // This is private and not called inside the class, so it is reached by name through
            // Unity messaging. It plays the clip named by aniName.
            animation.Play(aniName);
        }
    }
}
