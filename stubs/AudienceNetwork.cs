// Stand-in for the Audience Network SDK (AudienceNetwork namespace): native ads that never fill,
// since there is no ad network here. Not the real SDK.
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace AudienceNetwork
{
    public sealed class NativeAd : UnityEngine.Object, IDisposable
    {
        public NativeAd(string placementId) { PlacementId = placementId; }
        public string PlacementId { get; }

        public Action NativeAdDidLoad { get; set; }
        public Action NativeAdWillLogImpression { get; set; }
        public Action NativeAdDidClick { get; set; }
        public Action<string> NativeAdDidFailWithError { get; set; }

        public string Title { get; set; }
        public string CallToAction { get; set; }
        public string IconImageURL { get; set; }
        public string CoverImageURL { get; set; }
        public string AdChoicesImageURL { get; set; }
        public Sprite IconImage { get; set; }
        public Sprite CoverImage { get; set; }
        public Sprite AdChoicesImage { get; set; }

        // No fill: the failure callback comes on the next frame, unless the ad was disposed first.
        public void LoadAd()
        {
            Engine.NextFrame(() =>
            {
                if (!destroyed) NativeAdDidFailWithError?.Invoke("No fill");
            });
        }

        /// <summary>
        /// This stub always returns false because no ad ever loads. The SDK returns true once an ad
        /// has loaded.
        /// </summary>
        public bool IsValid() => false;

        /// <summary>
        /// The buttons are ignored and only a NativeAdHandler is added. The SDK instead registers
        /// the object and its buttons for impressions and clicks.
        /// </summary>
        public void RegisterGameObjectForImpression(GameObject gameObject, Button[] clickableButtons)
            => gameObject.AddComponent<NativeAdHandler>();

        public void Dispose() => destroyed = true;

        public IEnumerator LoadIconImage(string url) => LoadImage(url, s => IconImage = s);
        public IEnumerator LoadCoverImage(string url) => LoadImage(url, s => CoverImage = s);
        public IEnumerator LoadAdChoicesImage(string url) => LoadImage(url, s => AdChoicesImage = s);

        static IEnumerator LoadImage(string url, Action<Sprite> set)
        {
            if (string.IsNullOrEmpty(url)) yield break;
            var www = new WWW(url);
            yield return www;
            if (www.error != null) yield break;
            var texture = www.texture;
            set(new Sprite { texture = texture, name = texture.name });
        }
    }

    public class AdChoices : MonoBehaviour
    {
        [NonSerialized] NativeAd nativeAd;

        public NativeAd Ad => nativeAd;
        public void SetNativeAd(NativeAd ad) => nativeAd = ad;
        public void ResetNativeAd() => nativeAd = null;
    }

    public class NativeAdHandler : MonoBehaviour { }
}
