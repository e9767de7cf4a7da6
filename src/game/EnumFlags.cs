using UnityEngine;
using System;

namespace game
{
    /// <summary>
    /// Use [EnumFlags] for [Flags] enums
    /// </summary>
    public class EnumFlagsAttribute : PropertyAttribute
    {
        /// <summary>
        /// Carries no data; only its presence on a field matters, as on build_type.
        /// </summary>
        public EnumFlagsAttribute() { }
    }
}
