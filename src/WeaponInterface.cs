using UnityEngine;
using UnityEngine.UI;

public interface WeaponInterface
{
    void Setparameter(Weapon0 data, string _input, Text _Mag);
    void SetEnemy(GameObject _enemy);
    void LostEnemy();
}
