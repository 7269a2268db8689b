using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MenuTests : TestGame
{
    [Fact]
    public void Play_LoadsGameSceneAndClosesMenu()
    {
        Play();
        Assert.Equal("GameScene", SceneManager.GetActiveScene().name);
        Assert.False(GameObject.Find("TheMainMenu").transform.Find("PauseMenu").gameObject.activeSelf);
        Assert.Equal(1f, Time.timeScale);
        Assert.NotNull(Player);
    }
}
