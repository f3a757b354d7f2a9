// Stand-in for SLua's binding attributes: the Lua side that reads them is not part of this build.
using System;

namespace SLua {
	public class CustomLuaClassAttribute : Attribute {
	}

	public class CustomExLuaClassAttribute : Attribute {
	}

	public class DoNotToLuaAttribute : Attribute {
	}
}
