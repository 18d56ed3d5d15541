// Stand-in for Microsoft.JScript, used where the build is not on Windows (Mono has no such
// assembly). It holds only what BasePlugin.Utilities.javascriptEvaluate calls, and hands the
// evaluation to the Jint interpreter.
namespace Microsoft.JScript
{
	public static class Eval
	{
		/// <summary>
		/// Runs the script and gives the value of its last statement.
		/// </summary>
		public static object JScriptEvaluate(object source, Vsa.VsaEngine engine)
		{
			return engine.Engine.Evaluate(source.ToString()).ToObject();
		}
	}
}

namespace Microsoft.JScript.Vsa
{
	public class VsaEngine
	{
		internal readonly Jint.Engine Engine = new Jint.Engine();

		public static VsaEngine CreateEngine()
		{
			return new VsaEngine();
		}
	}
}
