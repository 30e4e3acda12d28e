/*
 * Base component for an archer that holds at most one loaded arrow and remembers the last one it
 * shot. UseAndLoadStandardArrowType picks a prefab from Resources and reloads. LoadArrow creates
 * an arrow and initialises it with this archer as owner. OnShoot moves the loaded arrow into the
 * shot slot and subscribes to its events, and a StopWatching event clears that slot. Score
 * accumulates through ScoreHit until Reset.
 */
using UnityEngine;
using System;

public class Archer : MonoBehaviour
{
    public bool isPlayerTeam { get; set; }
    public bool isPlayer { get; protected set; }
    public int score { get; protected set; }
    public GameObject arrowPrefab { get; private set; }
    public ArrowControls loadedArrowControls { get; private set; }
    public Transform loadedArrowTransform { get; private set; }
    public ArrowControls shotArrowControls { get; private set; }
    protected void ArcherAwake()
    {
    }
    public void DestroyArrow()
    {
        // Does nothing when no arrow is loaded, so it can come before any load, as
        // UseAndLoadStandardArrowType does.
        if (null == loadedArrowControls)
        {
            return;       // Arrow already destroyed
        }
        GameObject.Destroy(loadedArrowControls.gameObject);
        loadedArrowControls = null;
        loadedArrowTransform = null;
    }
    public virtual void LoadArrow()
    {
        // A second load keeps the existing arrow; DestroyArrow must run first to replace it.
        if (loadedArrowControls != null)
        {
            return;       // There already is a loaded arrow
        }
        // arrowPrefab must already be set through UseAndLoadStandardArrowType, or there is nothing
        // to instantiate.
        GameObject go = GameObject.Instantiate(arrowPrefab, Vector3.zero, Quaternion.identity) as GameObject;
        loadedArrowControls = go.GetComponent<ArrowControls>();
        loadedArrowControls.Init(this);
        loadedArrowTransform = go.transform;
    }
    protected virtual void OnArrowEvent(ArrowControls sender, ArrowControls.ArrowEvent _event)
    {
        Debug.Log("Archer.OnArrowEvent: " + _event.Type);
        if (_event.Type == ArrowControls.ArrowEvent.EType.StopWatching)
        {
            // Unsubscribing before clearing stops the finished arrow from calling back into this
            // archer again.
            shotArrowControls.OnArrowEvent -= OnArrowEvent;
            shotArrowControls = null;

        }
    }
    public virtual void OnShoot()
    {
        // The test uses Unity's object test, so an arrow that has already been destroyed
        // counts as none.
        if (shotArrowControls)
        {
            // Drops the previous shot's subscription so its later events no longer reach this
            // archer.
            shotArrowControls.OnArrowEvent -= OnArrowEvent;
        }
        // Needs a loaded arrow; afterwards none is loaded until LoadArrow runs again.
        shotArrowControls = loadedArrowControls;
        shotArrowControls.OnArrowEvent += OnArrowEvent;
        loadedArrowControls = null;
    }
    public void Reset()
    {
        score = 0;
    }
    public void ScoreHit(int score)
    {
        this.score += score;
    }

    public void UseAndLoadStandardArrowType( ArrowControls.ArrowType arrowType)
    {
        // An arrow type without a case leaves the previous prefab in place.
        switch (arrowType)
        {
            case ArrowControls.ArrowType.AllyArrowStandard:
                arrowPrefab = Resources.Load("AllyArrow") as GameObject;
                break;
            case ArrowControls.ArrowType.MultiPlayer1:
                arrowPrefab = Resources.Load("AllyArrow1") as GameObject;
                break;
            case ArrowControls.ArrowType.MultiPlayer2:
                arrowPrefab = Resources.Load("AllyArrow2") as GameObject;
                break;
            case ArrowControls.ArrowType.MultiPlayer3:
                arrowPrefab = Resources.Load("AllyArrow3") as GameObject;
                break;
            case ArrowControls.ArrowType.MultiPlayer4:
                arrowPrefab = Resources.Load("AllyArrow4") as GameObject;
                break;
            case ArrowControls.ArrowType.OpponentArrowStandard:
                arrowPrefab = Resources.Load("OpponentArrow") as GameObject;
                break;
        }
        // Destroying first is required because LoadArrow keeps any arrow that is already loaded.
        DestroyArrow();
        LoadArrow();
    }
}
