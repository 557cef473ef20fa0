using UnityEngine;

public interface LegInterface
{
    void Setparameter(Player player);
    void Walk(Vector2 input);
}
