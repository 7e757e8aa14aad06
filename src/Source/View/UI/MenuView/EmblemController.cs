/*
 * Fills a grid with one cell per emblem the player owns, then loads each emblem's texture from
 * asset bundles. NavigateToSelf shows the page and starts the loading coroutine. The coroutine
 * creates placeholder cells, collects the distinct bundle names, and requests those bundles one at
 * a time by waiting on the downloadingBundle flag, which the load callback clears. OnDisable
 * resets both flags and destroys the cells, so the next visit rebuilds the grid.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Will show a popup with all available emblems
/// </summary>
public class EmblemController : NavigationPage
{
    public GameObject emblemCellPrefab;

    public GridLayoutGroup emblemCellGrid;

    /// <summary>
    /// Set when loading starts and cleared only in OnDisable, so navigating here again while the
    /// page stays enabled does not build a second set of cells.
    /// </summary>
    bool areEmblemsLoading = false;
    /// <summary>
    /// True while a bundle request is outstanding; the coroutine waits on it so bundles are
    /// requested strictly one after another.
    /// </summary>
    bool downloadingBundle = false;

    List<EmblemListCell> _emblemCellInstances;

    protected override void NavigateToSelf()
    {
        MenusManager.instance.DisplayPage(gameObject);
        StartCoroutine("DoLoadEmblemDisplays");
    }

    private void OnDisable()
    {
        areEmblemsLoading = false;
        downloadingBundle = false;
        ClearEmblemDisplay();
        if (_emblemCellInstances != null)
        {
            _emblemCellInstances.Clear();
        }
    }

    void ClearEmblemDisplay()
    {
        // Children are collected first and then destroyed in a second loop.
        List<Transform> childrenToEliminate = new List<Transform>();
        for (int i = 0; i < emblemCellGrid.transform.childCount; i++)
        {
            childrenToEliminate.Add(emblemCellGrid.transform.GetChild(i));
        }
        for (int i = 0; i < childrenToEliminate.Count; i++)
        {
            Destroy(childrenToEliminate[i].gameObject);
        }
        childrenToEliminate.Clear();
    }

    IEnumerator DoLoadEmblemDisplays()
    {
        if (areEmblemsLoading)
        {
            yield break;
        }
        areEmblemsLoading = true;
        downloadingBundle = false;

        if (_emblemCellInstances != null)
        {
            _emblemCellInstances.Clear();
        }
        else
        {
            _emblemCellInstances = new List<EmblemListCell>();
        }

        string[] emblems = PlayerData.Instance.EmblemList;
        List<string> bundlesToLoad = new List<string>();
        for (int i = 0; i < emblems.Length; i++)
        {
            GameObject emblemCellInstance = Instantiate(emblemCellPrefab, emblemCellGrid.transform);

            // populate a cell here
            TankSkinData itemData = TankSkinDatabase.instance.GetItem(emblems[i]);
            EmblemListCell cell = emblemCellInstance.GetComponent<EmblemListCell>();
            cell.loadingGO.SetActive(true);
            cell.emblemData = itemData;
            cell.image.enabled = false;
            cell.button.interactable = false;
            _emblemCellInstances.Add(cell);

            // Several emblems can share one bundle, so each bundle name is queued only once.
            if (!bundlesToLoad.Contains(itemData.bundle))
            {
                bundlesToLoad.Add(itemData.bundle);
            }
        }

        // Waits one frame after the cells are created, before any bundle is requested.
        yield return null;

        // A single 60-second limit covers the waits for all bundles. It uses unscaled time, so it
        // still runs when timeScale is 0, and it is checked only while waiting on an earlier
        // bundle.
        float timeoutTime = Time.unscaledTime + 60;
        for (int i = 0; i < bundlesToLoad.Count; i++)
        {
            while (downloadingBundle)
            {
                yield return null;
                if (Time.unscaledTime >= timeoutTime)
                {
                    ShowTimeoutCondition();
                    downloadingBundle = false;
                    yield break;
                }
            }
            // A per-iteration local is what the callback captures; capturing i would read the
            // loop's shared counter after it has moved on.
            string downloadingBundleStr = (string)bundlesToLoad[i].Clone();
            downloadingBundle = true;

            AssetBundleManager.LoadAssetBundle(bundlesToLoad[i], (AssetBundle bundle)=>
                {
                    LoadEmblemFromBundle(bundle, downloadingBundleStr);
                }
            );
        }
    }

    void ShowTimeoutCondition()
    {
        for (int i = 0; i < _emblemCellInstances.Count; i++)
        {
            _emblemCellInstances[i].loadingGO.SetActive(false);
        }
        DialogPopup.Create(Language.Get("timeout", LocalizationSheet.CommonStrings));
    }

    void LoadEmblemFromBundle(AssetBundle assetBundle, string bundle)
    {
        // Clearing the flag first lets the coroutine request the next bundle, even when the load
        // returned null.
        downloadingBundle = false;
        if (assetBundle != null)
        {
            // populate cells queued at this bundle
            for (int i = 0; i < _emblemCellInstances.Count; i++)
            {
                string assetName = _emblemCellInstances[i].emblemData.asset;

                // Every cell is tried against this bundle; a cell whose asset is not in it keeps
                // its image disabled.
                Texture2D asset = assetBundle.LoadAsset<Texture2D>(assetName);
                if (asset != null)
                {
                    _emblemCellInstances[i].image.texture = asset;
                    _emblemCellInstances[i].image.enabled = true;
                }
                _emblemCellInstances[i].loadingGO.SetActive(false);
            }
        }
    }

}
