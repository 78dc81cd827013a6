/*
 * Routes Unity log messages by their log type to one handler per type. Init subscribes OnLog to
 * Application.logMessageReceived, and only exception messages are passed on, with their stack
 * trace, to GameAPI.Instance.System_Error_Report.
 */
using cObject = UnityEngine.Object;

using ElneRo;

/// <summary>
/// Log Routr
/// </summary>
public class LogRouterManager : MonoBehaviourSingleton<LogRouterManager>
{
	protected override void OnAwake()
	{
		// Keeps the routing object alive across scene loads so the log subscription stays in
		// place.
		DontDestroyOnLoad(gameObject);
	}
	public void Init()
	{
		// Routing starts only once this runs, and each further call adds another subscription, so
		// each message is then handled once per call.
		UnityEngine.Application.logMessageReceived += OnLog;
	}
	private void OnLog(string condition, string stackTrace, UnityEngine.LogType type)
	{
		switch (type)
		{
			case UnityEngine.LogType.Assert:
				LogAssertion(condition, stackTrace);
				break;
			case UnityEngine.LogType.Error:
				LogError(condition, stackTrace);
				break;
			case UnityEngine.LogType.Exception:
				LogException(condition, stackTrace);
				break;
			case UnityEngine.LogType.Warning:
				LogWarning(condition, stackTrace);
				break;
			case UnityEngine.LogType.Log:
				LogMessage(condition, stackTrace);
				break;
		}
	}
	private void LogAssertion(string condition, string stackTrace)
	{
	}
	private void LogException(string condition, string stackTrace)
	{
		GameAPI.Instance.System_Error_Report(condition, stackTrace);
	}

	private void LogError(string condition, string stackTrace)
	{
		
	}

	private void LogWarning(string condition, string stackTrace)
	{

	}
	
	private void LogMessage(string condition, string stackTrace)
	{

	}
}
