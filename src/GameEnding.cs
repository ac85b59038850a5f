/*
 * Holds the game scene passed to EndingStart and, when End is called, hands control back to its
 * EndingFinish.
 */
using UnityEngine;
using TORLATIA.Net.JsonBase;

public class GameEnding : Context
{
    private GameScene gameScene;
    public void EndingStart(GameScene scene)
    {
        gameScene = scene;
    }

    public void End()
    {
        gameScene.EndingFinish();
    }
}
