// Stand-in for the Unity engine's WWW and AssetBundle (UnityEngine).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	// http(s) through HttpClient, file:// from disk. A coroutine that yields it resumes once the fetch has ended.
	public class WWW : IDisposable
	{
		static HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		Task<byte[]> task;
		byte[] data;
		string errorText;
		bool finished;

		public string url { get; private set; }

		public WWW(string url)
		{
			this.url = url;
			if (url.StartsWith("file://"))
			{
				try { data = File.ReadAllBytes(Uri.UnescapeDataString(url.Substring(7))); }
				catch (Exception e) { errorText = e.Message; }
				finished = true;
			}
			else task = client.GetByteArrayAsync(url);
		}

		// Blocks until the fetch has ended; the result is taken on the calling (main) thread.
		internal bool Wait()
		{
			if (finished) return true;
			try { data = task.GetAwaiter().GetResult(); }
			catch (Exception e) { errorText = e.Message; }
			finished = true;
			return true;
		}

		public bool isDone { get { return finished || (task.IsCompleted && Wait()); } }
		public string error { get { return isDone ? errorText : null; } }
		public byte[] bytes { get { return isDone && data != null ? data : new byte[0]; } }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }
		public void Dispose() { }
	}

	// The engine's binary format is not rebuilt: a bundle is a text file, one asset name a line.
	public class AssetBundle : Object
	{
		List<string> names = new List<string>();
		List<Object> loaded = new List<Object>();

		public static AssetBundle LoadFromFile(string path)
		{
			try { return LoadFromMemory(File.ReadAllBytes(path)); }
			catch (Exception) { return null; }
		}

		public static AssetBundle LoadFromMemory(byte[] binary)
		{
			AssetBundle bundle = new AssetBundle();
			if (binary != null)
				foreach (string line in Encoding.UTF8.GetString(binary).Split('\n'))
					if (line.Trim() != "") bundle.names.Add(line.Trim());
			return bundle.names.Count > 0 ? bundle : null;
		}

		public T[] LoadAllAssets<T>() where T : Object
		{
			List<T> assets = new List<T>();
			foreach (string assetName in names)
			{
				T asset = loaded.Find(o => o is T && o.name == assetName) as T;
				if (asset == null)
				{
					asset = (T)(typeof(ScriptableObject).IsAssignableFrom(typeof(T)) ? ScriptableObject.CreateInstance(typeof(T)) : Serial.New(typeof(T)));
					asset.name = assetName;
					loaded.Add(asset);
				}
				assets.Add(asset);
			}
			return assets.ToArray();
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects)
				foreach (Object o in loaded) o.destroyed = true;
			destroyed = true;
		}
	}
}
