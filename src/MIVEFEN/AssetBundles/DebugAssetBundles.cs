using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace MIVEFEN.AssetBundles
{
    //debug class for testing ABM
    public class DebugAssetBundles : MonoBehaviour
    {
        private List<BundleManifestPair> bundles = new List<BundleManifestPair>();

        [System.Serializable]
        private class BundleManifestPair
        {
            public string bundle;
            public Hash128 hash;
            public string hashString;
          
            public BundleManifestPair(){}

            public BundleManifestPair(string bundle, Hash128 hash)
            {
                this.bundle = bundle;
                this.hash = hash;
                // The hash is also stored as a string, which the serializer can show.
                this.hashString = hash.ToString();
            }
        }

        private IEnumerator DLManifest()
        {
            var manifestBundle = AssetBundleManager.GetAssetBundle("manifest");
            if (!manifestBundle)
            {
                // An id that is not in the config gives no load to wait for, only one frame.
                yield return AssetBundleManager.LoadAssetBundle("manifest");
                manifestBundle = AssetBundleManager.GetAssetBundle("manifest");
            }
            // A manifest that did not load gives no bundles to list.
            if (!manifestBundle)
            {
                yield break;
            }
            var abm = manifestBundle.LoadAsset<AssetBundleManifest>("assetbundlemanifest");

            foreach (var bundleName in abm.GetAllAssetBundles())
            {
                bundles.Add(new BundleManifestPair(bundleName, abm.GetAssetBundleHash(bundleName)));
            }
        }

        /// <summary>
        /// Debug for coroutines
        /// </summary>
        /// <returns></returns>
        private IEnumerator Wait5Test()
        {
            yield return StartCoroutine(Wait5());
        }

        private IEnumerator Wait5()
        {
            yield return new WaitForSeconds(5);
        }
    }
}
