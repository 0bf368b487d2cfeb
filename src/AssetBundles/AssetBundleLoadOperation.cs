using System;
using System.Collections;
using UnityEngine;

namespace AssetBundles
{
	/// <summary>
	/// A bundle operation a coroutine can yield on; it keeps the coroutine waiting while not done.
	/// Here bundles are local folders, so operations finish at once.
	/// </summary>
	public abstract class AssetBundleLoadOperation : IEnumerator
	{
		public object Current { get { return null; } }

		public bool MoveNext() { return !IsDone(); }

		public void Reset() { }

		public abstract bool Update();

		public abstract bool IsDone();
	}

	/// <summary>An operation that is done when created (a local bundle folder or an asset read).</summary>
	public class AssetBundleLoadDoneOperation : AssetBundleLoadOperation
	{
		public string error;

		public override bool Update() { return false; }

		public override bool IsDone() { return true; }
	}

	public abstract class AssetBundleLoadAssetOperation : AssetBundleLoadOperation
	{
		public abstract T GetAsset<T>() where T : UnityEngine.Object;
	}

	/// <summary>Loads one asset by name; the result is read at once, the callback is the caller's.</summary>
	public class AssetBundleLoadAssetOperationFull : AssetBundleLoadAssetOperation
	{
		protected string m_AssetBundleName;
		protected string m_AssetName;
		protected UnityEngine.Object m_Asset;
		protected bool m_Done;
		protected bool m_Aborted;

		public AssetBundleLoadAssetOperationFull(string bundleName, string assetName, UnityEngine.Object asset)
		{
			m_AssetBundleName = bundleName;
			m_AssetName = assetName;
			m_Asset = asset;
			m_Done = true;
		}

		public string assetName { get { return m_AssetName; } }

		public bool isAborted { get { return m_Aborted; } }

		public override T GetAsset<T>() { return m_Aborted ? null : m_Asset as T; }

		public void Abort() { m_Aborted = true; m_Done = true; }

		public override bool Update() { return !m_Done; }

		public override bool IsDone() { return m_Done; }
	}

	/// <summary>Loads a manager's manifest; done at once, setting the manager's manifest object.</summary>
	public class AssetBundleLoadManifestOperation : AssetBundleLoadAssetOperationFull
	{
		public AssetBundleLoadManifestOperation(string bundleName, UnityEngine.Object manifest)
			: base(bundleName, "AssetBundleManifest", manifest)
		{
		}
	}
}
