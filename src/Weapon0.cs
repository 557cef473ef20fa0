using UnityEngine;


[CreateAssetMenu(menuName = "Weapon")]
public class Weapon0 : ScriptableObject
{
    public string Name;
    public int Weight;
    public int Damage;
    public int Magagine;
    /// <summary>
    /// The reload wait in seconds.
    /// </summary>
    public int Relord;
    public int range;
    public int Speed;
    /// <summary>
    /// Volleys per second.
    /// </summary>
    public float cycle;
}
