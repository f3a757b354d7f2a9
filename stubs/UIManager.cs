// Stand-in for the game's Lua UI, which no file here holds: a call into Lua is printed.
using System;

namespace UI.Controller {
	public class UIManager {
		public static void CallLuaFuncCall(string func, object arg) {
			Console.WriteLine("Lua call {0}({1})", func, arg);
		}
	}
}
