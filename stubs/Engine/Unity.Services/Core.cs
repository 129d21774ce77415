// Stand-in for Unity Gaming Services core: initialisation completes at once and is logged with its environment, nothing is contacted.
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

namespace Unity.Services.Core
{
	public class InitializationOptions
	{
		internal readonly Dictionary<string, object> values = new Dictionary<string, object>();
	}

	public static class UnityServices
	{
		public static Task InitializeAsync(InitializationOptions options)
		{
			Debug.Log("UnityServices: initialized, environment " + options.values["environment-name"]);
			return Task.CompletedTask;
		}
	}
}

namespace Unity.Services.Core.Environments
{
	public static class EnvironmentsOptionsExtensions
	{
		public static InitializationOptions SetEnvironmentName(this InitializationOptions self, string environmentName)
		{
			self.values["environment-name"] = environmentName;
			return self;
		}
	}
}
