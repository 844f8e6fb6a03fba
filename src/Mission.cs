/*
 * Base component for missions. Each mission runs Create, Begin, End and Result in that order and
 * tracks its progress with hasStarted and hasFinished.
 */
using UnityEngine;

public abstract class Mission : MonoBehaviour
{
    public bool IsActive;
    public int Id;
    public string Name;
    public int Xp;
    public bool hasStarted;
    public bool hasFinished;
    public GameObject player;
    public GameObject startZone;
    public GameObject endZone;

    public abstract void Create();
    public abstract void Begin();
    public abstract void End();
    public abstract void Result();
}
