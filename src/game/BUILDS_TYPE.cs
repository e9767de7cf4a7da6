/*
 * Serializable bit flags, one bit per build kind, that can be combined; NONE is zero.
 */
using System;

namespace game {
	[Serializable]
	[Flags]
	 public enum BUILDS_TYPE {
		NONE = 0,
		APPSTORE = 1<<0,
		STANDART = 1<<1,
		COLLECTION = 1<<2,
		CHEATS = 1<<3,
		DEMO = 1<<4,
		MAP_CHEATS = 1<<5,
	}
}
