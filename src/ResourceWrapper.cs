using UnityEngine;

/// <summary>
/// One waiting handle for an asset loaded from a bundle or from Resources.
/// </summary>
public class ResourceWrapper
{
	private AssetBundleRequest bundleRequest;
	private ResourceRequest resourceRequest;

	public ResourceWrapper(AssetBundleRequest request) {
		bundleRequest = request;
	}

	public ResourceWrapper(ResourceRequest request) {
		resourceRequest = request;
	}

	public bool IsDone { get { return (bundleRequest != null) ? bundleRequest.isDone : resourceRequest.isDone; } }

	public T GetAsset<T>() where T : UnityEngine.Object {
		return ((bundleRequest != null) ? bundleRequest.asset : resourceRequest.asset) as T;
	}
}
