/*
 * Tracks how much of one wound is covered, using the SpawnedCollider markers found under the
 * PathCreator object, and shows the running percentage in a speech bubble spawned from a prefab.
 * Each DisplayFumetto call counts the newly covered markers and removes their components so they
 * are not counted again. It then adds their share to PercentageCovered and shows the bubble for 8
 * seconds.
 */
using PathCreation;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(Fumetto))]
public class SplineArea : MonoBehaviour
{
    Fumetto _fumetto;
    [SerializeField] private GameObject _fumettoPrefab;
    public List<SpawnedCollider> SpawnedColliders = new List<SpawnedCollider>();
    public double PercentageCovered;
    [SerializeField] public PathCreator _pathCreator;
    void Start()
    {
        SpawnedColliders = _pathCreator.GetComponentsInChildren<SpawnedCollider>().ToList();
        var fumettoObject = Instantiate(_fumettoPrefab); // Spawn new Gameobject
        _fumetto = fumettoObject.GetComponent<Fumetto>();
        // The bubble sits at (-100, -100, -100) whenever it is not showing.
        this._fumetto.transform.position = new Vector3(-100, -100, -100);
    }

    public int CoveredColliders()
    {
        int coveredColliders = 0;
        foreach (var spawnedCollider in this.SpawnedColliders.Where(sc=>sc!=null))
        {
            if (spawnedCollider.IsCovered)
            {
                // Destroy removes only the SpawnedCollider component; Unity then compares it equal
                // to null, so later calls skip it and each covered marker is counted once.
                Destroy(spawnedCollider);
                coveredColliders++;
            }
        }

        return coveredColliders;
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void DisplayFumetto()
    {
        // The position is taken before counting, from the last marker not yet removed; if none
        // remain, the bubble keeps its previous position.
        Vector3? lastCollider = this.SpawnedColliders.Where(sp => sp != null).LastOrDefault()?.transform.position;
        if (lastCollider.HasValue)
            _fumetto.transform.position = new Vector3(lastCollider.Value.x, lastCollider.Value.y + 4, 2.2f);
        // Divides by the full list size, which still includes removed entries, so the shares add
        // up: of 20 markers, 5 and then 3 newly covered give 25% and then 40% in total.
        var currentPercentage = ((double)CoveredColliders() / this.SpawnedColliders.Count) * 100;
        PercentageCovered += currentPercentage;
        _fumetto.UpdateText(PercentageCovered);
        // Stopping first restarts the 8-second countdown on every call, so an earlier countdown
        // cannot park the bubble early.
        this.StopAllCoroutines();
        this.StartCoroutine(CountdownBeforeFadeOutFumetto(8));
    }

    public IEnumerator CountdownBeforeFadeOutFumetto(float countdownValue)
    {
        float currCountdownValue = countdownValue;
        while (currCountdownValue > 0f)
        {
            yield return new WaitForSeconds(1f);
            currCountdownValue--;
        }
        _fumetto.transform.position = new Vector3(-100, -100, -100);
    }
}
