using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts on an empty engine with its own save folder.
/// </summary>
public abstract class EngineTest : IDisposable {

	protected readonly string dataPath;

	protected EngineTest() {
		EngineLoop.Reset();
		dataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dataPath);
		Application.persistentDataPath = dataPath;
	}

	protected static T Make<T>(string name, Vector3 position, Transform parent = null) where T : Component {
		GameObject go = new GameObject(name);
		if (parent != null) {
			go.transform.parent = parent;
		}
		go.transform.position = position;
		return go.AddComponent<T>();
	}

	public void Dispose() {
		EngineLoop.Reset();
		Directory.Delete(dataPath, true);
	}
}
