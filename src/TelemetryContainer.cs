using TMPro;
using UnityEngine;
using UnityEngine.Profiling;

/// <summary>
/// Has no behaviour yet.
/// </summary>
public class TelemetryContainer : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
	}
}
