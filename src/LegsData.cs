/*
 * Stat sheet for a legs part, created as an asset through the LegsData menu entry and read as
 * plain public fields.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "LegsData")]
public class LegsData : ScriptableObject
{
    public string Name;

    public int HP;

    public int Defence;

    public int Weight;

    public int Balnance;

    public int Cap;

    public int GSpeed;

    public int ASpeed;

    public int Jump;
}
