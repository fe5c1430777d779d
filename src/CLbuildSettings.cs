/*
 * Holds inspector references to the game, purchase and game-center manager components.
 */
using UnityEngine;

public class CLbuildSettings : MonoBehaviour
{
    public GameManager gameManager;
    public CLpurchaseManager purchaseManager;
    public CLgameCenterManager gameCenterManager;
}
