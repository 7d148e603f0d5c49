using UnityEngine;
using Xunit;

/// <summary>The start: the boot scene as the host builds it, the first flow, and the view rules it relies on.</summary>
public class StartTests : World
{
    [Fact]
    public void FirstRunLoadsTheTablesAndSavesTheChosenLanguage()
    {
        Host.Boot();
        Engine.Run(3f, Host.FrameTime);
        Assert.Equal("TW", PlayerData.Instance.Language);
        Assert.Equal(50, GameData.m_suitsMaterialList[0][0].Data[0].Amount);
        Assert.True(GameData.m_allTextCSV.searchKey("NetworkFailed"));
        Assert.StartsWith("網路", GameData.m_allTextCSV.getString());
        Assert.NotNull(Host.Find("StartingPage(Clone)/LanguagePage/EN"));
        Assert.Equal(FlowManager.Flow.Starting, FlowManager.Instance.m_curFlow);
        Assert.Equal(0, Engine.ExceptionCount);

        Assert.True(Host.Tap("EN"));
        Engine.Run(3f, Host.FrameTime);
        Assert.Equal(FlowManager.Flow.Tutorial, FlowManager.Instance.m_curFlow);
        Assert.Null(Host.Find("LanguagePage"));
        Assert.True(GameData.m_allTextCSV.searchKey("NetworkFailed"));
        Assert.StartsWith("Network", GameData.m_allTextCSV.getString());

        Engine.Reset();
        Host.Boot();
        Assert.Equal("EN", PlayerData.Instance.Language);
    }

    [Fact]
    public void AFinishedTutorialStartsTheMenuFlow()
    {
        PlayerData pd = Make<PlayerData>();
        pd.load();
        pd.FinishInGameTutorial = true;
        pd.save();
        Engine.Reset();
        Host.Boot();
        Engine.Run(5f, Host.FrameTime);
        Assert.Equal(FlowManager.Flow.Menu, FlowManager.Instance.m_curFlow);
    }

    [Fact]
    public void AViewRunsNothingUntilItIsInstantiated()
    {
        GameObject view = Resources.Load("DebugDisplay") as GameObject;
        Assert.Null(Object.FindObjectOfType(typeof(DebugDisplay)));
        GameObject copy = Object.Instantiate(view) as GameObject;
        Assert.Equal("DebugDisplay(Clone)", copy.name);
        DebugDisplay dd = copy.GetComponent<DebugDisplay>();
        Assert.Same(dd, Object.FindObjectOfType(typeof(DebugDisplay)));
        Assert.False(dd.m_appendText.gameObject.activeSelf);
        Assert.Same(copy.transform, dd.m_appendText.transform.parent);
    }

    [Fact]
    public void ACopyPointsAtItsOwnPartsAndKeepsItsHandlers()
    {
        GameObject view = Resources.Load("FXManager") as GameObject;
        Host.Boot();
        FXManager fx = FXManager.Instance;
        GameObject copy = fx.gameObject;
        Assert.Same(copy.transform.Find("Black").GetComponent<UISprite>(), fx.m_background);
        Assert.Same(fx, fx.m_number.GetComponent<TimeToDestroy>().m_manger);
        Assert.NotSame(view.GetComponent<FXManager>().m_number, fx.m_number);
        Assert.Equal(4, fx.m_hitAudios.Length);

        bool confirmed = false;
        fx.showMessage("hello", () => confirmed = true);
        Assert.True(fx.m_messagePanelGO.activeInHierarchy);
        UICamera.Tap(copy.transform.Find("Message/Confirm").gameObject);
        Assert.True(confirmed);
        Assert.False(fx.m_messagePanelGO.activeSelf);
    }
}
