/*
 * Boots a fresh host and checks the first run's tables, text and language page. It then picks
 * English and checks that the flow moves to the tutorial, the text is reloaded, and the choice
 * survives a reset and reboot.
 */
using UnityEngine;
using Xunit;

/// <summary>The start: the boot scene as the host builds it and the first flow.</summary>
public class StartTests : World
{
    [Fact]
    public void FirstRunLoadsTheTablesAndSavesTheChosenLanguage()
    {
        Host.Boot();
        // Before any choice, the language is TW, the first suit's first material amount reads 50,
        // and the network-failure text comes from the TW table.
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
}
