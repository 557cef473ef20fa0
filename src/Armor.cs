/*
 * Menu-creatable asset holding an armor name and three multipliers, shown as percentages.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Armors")]
public class Armor : ScriptableObject
{
    public string Name;
    public float xHP;
    public float xDif;
    public float xWeight;
}
