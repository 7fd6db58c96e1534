/*
 * Carries per-package caching progress for an event: the package id, whether it is downloading, a
 * progress value, and cached versus total byte counts, all set only through the constructors.
 */
using System;

namespace VELVAVIK.Setup.Bootstrapper.Core
{
	[Serializable]
	public class CacheProgressChangedEventArgs : EventArgs
	{
		public string PackageId { get; private set; }
		public bool IsDownloading { get; private set; }
		public int Progress { get; private set; }
		public long CachedBytes { get; private set; }
		public long TotalBytesToCache { get; private set; }


		public CacheProgressChangedEventArgs()
		{ }

		/// <summary>
		/// Reports the package with progress and both byte counts set to zero.
		/// </summary>
		public CacheProgressChangedEventArgs(string packageId, bool isDownloading)
			: this(packageId, isDownloading, 0, 0, 0)
		{ }

		public CacheProgressChangedEventArgs(string packageId, bool isDownloading, int progress, long cachedBytes, long totalBytesToCache)
		{
			PackageId = packageId;
			IsDownloading = isDownloading;
			Progress = progress;
			CachedBytes = cachedBytes;
			TotalBytesToCache = totalBytesToCache;
		}
	}
}
