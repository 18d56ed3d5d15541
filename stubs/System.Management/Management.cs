// Stand-in for System.Management (WMI), used where the build is not on Windows: Mono's own
// System.Management throws NotImplementedException. It holds only what Func.ShutDown calls.
// Powering off is a device action and is not rebuilt: invoking a method reports the call and
// its parameters on standard error and does nothing else.
using System;
using System.Collections.Generic;

namespace System.Management
{
	public class ConnectionOptions
	{
		public bool EnablePrivileges { get; set; }
	}

	public class ManagementScope
	{
		public ConnectionOptions Options { get; } = new ConnectionOptions();
	}

	public class InvokeMethodOptions { }

	public class ManagementBaseObject
	{
		private readonly Dictionary<string, object> properties = new Dictionary<string, object>();

		public object this[string propertyName]
		{
			get { return properties[propertyName]; }
			set { properties[propertyName] = value; }
		}

		internal string Describe()
		{
			List<string> parts = new List<string>();
			foreach (KeyValuePair<string, object> p in properties)
				parts.Add(p.Key + "=" + p.Value);
			return string.Join(" ", parts);
		}
	}

	public class ManagementObject : ManagementBaseObject
	{
		protected readonly string className;

		public ManagementObject(string path)
		{
			className = path;
		}

		public ManagementScope Scope { get; } = new ManagementScope();

		public void Get() { }

		public ManagementBaseObject InvokeMethod(string methodName, ManagementBaseObject inParameters, InvokeMethodOptions options)
		{
			Console.Error.WriteLine(className + "." + methodName + " " + (inParameters == null ? "" : inParameters.Describe()));
			return new ManagementBaseObject();
		}
	}

	public class ManagementClass : ManagementObject
	{
		public ManagementClass(string path) : base(path) { }

		public ManagementBaseObject GetMethodParameters(string methodName)
		{
			return new ManagementBaseObject();
		}

		/// <summary>
		/// The one instance of the class on this machine.
		/// </summary>
		public ManagementObject[] GetInstances()
		{
			return new ManagementObject[] { new ManagementObject(className) };
		}
	}
}
