/*
 * Reads the game's data tables from the Data folder next to the test binaries into one shared
 * Settings, and checks how each reader shapes them. The checks cover stage order and its cap,
 * board layout indexing, map caps, the purchase and language lists, version comparison and the map
 * sequence. Stages and Maps are static tables, so a test that reads them with caps reads them
 * again with the full settings.
 */
using System;
using System.IO;
using Xunit;

public class DataTablesTests
{
    static readonly Settings settings = Program.LoadSettings(Path.Combine(AppContext.BaseDirectory, "Data"));

    [Fact]
    public void StagesReadInPlayOrderUpToTheCap()
    {
        // A cap of 4 keeps the first four stages in play order, so a003 is followed by s001 and
        // nothing follows s001.
        Stages.Read(settings.StageList, 4);
        Assert.Equal(4, Stages.List.Count);
        Assert.Equal("s001", Stages.GetNextStage("a003"));
        Assert.Equal("", Stages.GetNextStage("s001"));
        Assert.Equal("b001", Stages.Dict["a001"]["board"]);

        Stages.Read(settings.StageList, settings.MaxStage);
        Assert.Equal(settings.StageList.Keys.Count, Stages.List.Count);
    }

    [Fact]
    public void BoardsUnflattenXMajor()
    {
        Boards.Read(settings.BoardList);
        Board board = Boards.Dict["b002"];
        // Layout is indexed [x, y]; these three cells fix how the flat board list is unfolded.
        Assert.Equal(0, board.Layout[0, 0]);
        Assert.Equal(100, board.Layout[1, 0]);
        Assert.Equal(1011, board.Layout[2, 4]);
    }

    [Fact]
    public void MapsApplyTheTileAndStationCapsToACopy()
    {
        // Caps of 1 tile and 2 stations trim the teach map, while the settings' own map still
        // holds 3 stations, so the trimming is done on a copy.
        Maps.Read(settings.MapList, 1, 2);
        Assert.Equal(1, Maps.Dict["teach"].TileCount);
        Assert.Equal(new[] { "a001", "a002" }, Maps.Dict["teach"].StationNames);
        Assert.Equal(2, Maps.Dict["teach"].StationPositions.Count);
        Assert.Equal(3, settings.MapList.Maps[0].StationNames.Count);

        // With both caps at 0 no copy is made, and the map object from the settings is stored as
        // it is.
        Maps.Read(settings.MapList, 0, 0);
        Assert.Same(settings.MapList.Maps[1], Maps.Dict["main"]);
    }

    [Fact]
    public void IapsAndLangsReadTheirLists()
    {
        Iaps.Read(settings.IAPList);
        Assert.Equal(settings.IAPList.Version, Iaps.Version);
        Assert.Contains("continue", Iaps.IapBaseItems.Keys);
        Assert.Equal(1, Iaps.IapItems["com.brirenix.ralterel.starterpack"].LimitType);
        Assert.Single(Iaps.EventIapItems);

        Langs.Read(settings.LangList);
        Assert.Equal("English", Langs.GetLangKeyValue("French", "#English"));
        // An unknown key comes back unchanged.
        Assert.Equal("no_such_key", Langs.GetLangKeyValue("English", "no_such_key"));
        Assert.NotNull(Langs.GetLangFont("French"));
    }

    [Fact]
    public void VersionsCompareByNumberAndMapsFollowTheSequence()
    {
        // Parts compare as numbers, so 10 beats 9, numbers in parentheses compare the same way,
        // and a trailing .0 makes no difference.
        Assert.Equal(1, Settings.VersionCompareTo("1.2.10", "1.2.9"));
        Assert.Equal(-1, Settings.VersionCompareTo("1.0(3)", "1.0(12)"));
        Assert.Equal(0, Settings.VersionCompareTo("2.0", "2.0.0"));

        Assert.Equal("main", settings.GetNextMap("teach"));
        Assert.Equal("", settings.GetNextMap("main"));
        Assert.Equal("teach", settings.GetNextMap("ex"));
    }
}
