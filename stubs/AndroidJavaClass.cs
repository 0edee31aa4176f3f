// Stand-in for the device's Java plugins behind UnityEngine.AndroidJavaClass (the interstitial-ad SDK and
// the native lead dialog): each call is printed. Where the arguments carry (GameObject name, method name)
// pairs, they are kept for that class and the first (ad received) is answered on the next frame; a later
// Show answers the second (screen presented) and then the fifth (dismissed), one message a frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AndroidJavaClass
	{
		internal static readonly Dictionary<string, object[]> answers = new Dictionary<string, object[]>();
		readonly string className;

		public AndroidJavaClass(string className)
		{
			this.className = className;
		}

		public void CallStatic(string methodName, params object[] args)
		{
			Console.WriteLine("java: " + className + "." + methodName + "(" + string.Join(", ", args) + ")");
			if (args.Length > 10)
			{
				answers[className] = args;
				Engine.SendMessage((string)args[1], (string)args[2]);
			}
			else if (methodName == "Show" && answers.TryGetValue(className, out object[] pairs))
			{
				Engine.SendMessage((string)pairs[3], (string)pairs[4]);
				Engine.SendMessage((string)pairs[9], (string)pairs[10]);
			}
		}
	}
}
