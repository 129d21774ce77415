// Stand-in for Unity Gaming Services core: initialisation completes at once, nothing is contacted.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Unity.Services.Core
{
	public class InitializationOptions
	{
		internal readonly Dictionary<string, object> values = new Dictionary<string, object>();
	}

	public static class UnityServices
	{
		public static Task InitializeAsync(InitializationOptions options) => Task.CompletedTask;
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
