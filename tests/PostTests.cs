// The posts: the composer in scene 1 and the posts list in scene 0 (jobs 14-16 and 18-24), and the numbering and
// database rules they rest on.
using System;
using System.Data;
using System.IO;
using System.Linq;
using SkiaSharp;
using UnityEngine;
using Xunit;

public class PostTests : Farm
{
    static readonly string[] Reopen = { "click 開啟貼文", "click 新增貼文" };
    static readonly string[] Composer = NewUser.Concat(Reopen).ToArray();
    static string[] Pick(string path) => new[] { "click 照片選擇", "click 照片欄位新增", path ?? "", "wait 0.1" };
    static string Images = Db("圖片資料庫01"), Sounds = Db("錄音資料庫01");

    string[] Submit(params string[] steps) => Composer.Concat(steps).Concat(new[] { "click 新增貼文", "wait 1", "show" }).ToArray();

    [Fact]
    public void Composer_OpensOnAFreeDatabase_OrSaysTheDatabasesAreFull()
    {
        Assert.Contains("照片欄新增Array", Shown(Run(Composer.Append("show").ToArray())));
        Sql(MainDb, "UPDATE 資料庫控制表 SET 資料庫鎖定 = 1");
        var output = Run(Reopen.Concat(new[] { "show", "click 彈跳叉", "show" }).ToArray());
        Assert.Contains("彈跳文字 \"錄音資料庫已滿，請找系統管理員!!\"", output.Split("Canvas\n")[^2]);
        Assert.Contains("貼文面", Shown(output));
    }

    [Fact]
    public void Submit_NeedsAPhoto_ThenStoresThePlaceRecordingPhotosAndPost_AndShowsIt()
    {
        Environment.SetEnvironmentVariable("FARM_MIC", Voice(5));
        Environment.SetEnvironmentVariable("FARM_LOCATION", "23.0,120.23");
        var photo = Photo("a.jpg", 400, 300, 6);
        var output = Run(Submit(new[] { "click 新增貼文", "show", "click 彈跳叉" }.Concat(Pick(photo)).Concat(Pick(photo))
            .Concat(new[] { "click 新增錄音", "click StartRecording", "wait 2", "click StopRecording", "type 貼文內容 稻子抽穗了" }).ToArray()));
        Assert.Contains("彈跳文字 \"至少新增一張相片!!\"", output.Split("Canvas\n")[1]);
        var post = Sql(MainDb, "SELECT * FROM 貼文控制表").Rows[0];
        Assert.Equal($"A-{Today}-00000001", post["控制表單號"]);
        Assert.Equal(new object[] { "稻子抽穗了", "P00000000", "P00000001", "", "V00000000", "臺南市", "東區" },
            new[] { "內容", "圖片流水號1", "圖片流水號2", "圖片流水號3", "錄音流水號", "地點1", "地點2" }.Select(c => post[c]));
        Assert.Equal(2, Sql(Images, "SELECT 圖片流水號 FROM 圖片資料庫 WHERE 控制表單號 = @p0", post[0]).Rows.Count);
        var wav = WavUtility.ToAudioClip((byte[])Sql(Sounds, "SELECT 錄音檔 FROM 錄音資料庫").Rows[0][0], 0, "wav");
        Assert.InRange(wav.length, 3f, 3.2f);
        var screen = Shown(output);
        Assert.Contains("內容 \"稻子抽穗了\"", screen);
        Assert.Contains("地點 \"臺南市東區\"", screen);
        Assert.Contains("相片數 \"1/2\"", screen);
        Environment.SetEnvironmentVariable("FARM_LOCATION", "indoors");
        Run(Reopen.Concat(Pick(photo)).Concat(new[] { "click 新增貼文", "wait 21" }).ToArray());
        post = Sql(MainDb, "SELECT * FROM 貼文控制表 ORDER BY 控制表單號 DESC").Rows[0];
        Assert.Equal(new object[] { $"A-{Today}-00000002", "", "" }, new[] { "控制表單號", "地點1", "地點2" }.Select(c => post[c]));
    }

    [Fact]
    public void Numbers_FollowTheNewestRows_AndALockedDatabaseIsPassedOver()
    {
        Sql(MainDb, "INSERT INTO 貼文控制表 (控制表單號) VALUES (@p0), (@p1)", $"A-{Today}-00000007", "A-20000101-00000009");
        Sql(MainDb, "UPDATE 資料庫控制表 SET 資料庫鎖定 = 1 WHERE 資料庫名稱 = @p0", "圖片資料庫01");
        Sql(MainDb, "INSERT INTO 資料庫控制表 VALUES (@p0, 0)", "圖片資料庫02");
        Sql(Db("圖片資料庫02"), "INSERT INTO 圖片資料庫 (圖片流水號) VALUES (@p0)", "P00000041");
        Sql(Sounds, "INSERT INTO 錄音資料庫 (錄音流水號) VALUES (@p0)", "V00000041");
        var photo = Photo("a.jpg", 40, 30);
        Run(Submit(Pick(photo).Concat(Pick(photo)).Concat(new[] { "click 新增錄音", "click StartRecording", "wait 1", "click StopRecording" }).ToArray()));
        var post = Sql(MainDb, "SELECT 圖片流水號1, 圖片流水號2, 錄音流水號, 圖片資料庫 FROM 貼文控制表 WHERE 控制表單號 = @p0", $"A-{Today}-00000008").Rows[0];
        Assert.Equal(new object[] { "P00000042", "P00000043", "V00000042", "圖片資料庫02" }, post.ItemArray);
    }

    [Fact]
    public void GalleryPhoto_IsTurnedUprightByItsExif_AndACancelGivesTheSlotBack_AlsoTheFifth()
    {
        var photo = Photo("a.jpg", 400, 300, 6);
        var steps = Pick(photo).Append("show").Concat(Pick(null)).Append("show").Concat(Pick(photo)).Concat(Pick(photo)).Concat(Pick(photo))
            .Concat(Pick(null)).Append("show").ToArray();
        var output = Run(Submit(steps));
        var blocks = output.Split("Canvas\n");
        Assert.Contains("縮圖Array [image 196x196]", blocks[1]);
        Assert.Equal(1, blocks[2].Split('\n').Count(l => l.Contains("照片欄刪除Array")));
        Assert.Equal(1, blocks[3].Split('\n').Count(l => l.Contains("照片欄新增Array")));
        Assert.DoesNotContain("文字欄", blocks[3]);
        Assert.DoesNotContain(Engine.Errors, e => e.StartsWith("Exception"));
        var stored = Sql(Images, "SELECT 圖片 FROM 圖片資料庫 ORDER BY 圖片流水號").Rows;
        Assert.Equal(4, stored.Count);
        using var image = SKBitmap.Decode((byte[])stored[0][0]);
        Assert.Equal((1080, 1920), (image.Width, image.Height));
        Assert.True(image.GetPixel(540, 300).Red > 200 && image.GetPixel(540, 1600).Blue > 200);
    }

    [Fact]
    public void CameraPhoto_FillsTheNextSlot()
    {
        Environment.SetEnvironmentVariable("FARM_CAMERA", Photo("camera.jpg", 300, 400));
        var output = Run(Composer.Concat(new[] { "click 照片選擇", "click 開啟相機", "show", "click 相機鈕", "show" }).ToArray());
        Assert.Contains("拍照用 [image 300x400]", output.Split("Canvas\n")[^2]);
        Assert.Contains("縮圖Array [image 196x196]", Shown(output));
        Assert.DoesNotContain("拍頁", Shown(output));
        Environment.SetEnvironmentVariable("FARM_DENY", "WebCam");
        output = Run(Reopen.Concat(new[] { "click 照片選擇", "click 開啟相機", "click 返回紐", "show", "click 照片選擇", "click 開啟相機", "click 相機鈕", "show" }).ToArray());
        Assert.All(output.Split("Canvas\n")[1..], b => Assert.DoesNotContain("拍頁", b));
        Assert.DoesNotContain(Engine.Errors, e => e.StartsWith("Exception"));
    }

    [Fact]
    public void RemovingAPhoto_ClosesTheGap()
    {
        Run(Submit(Pick(Photo("a.jpg", 400, 300, 6)).Concat(Pick(Photo("b.jpg", 400, 300))).Concat(new[] { "click 欄位刪除 0", "show" }).ToArray()));
        using var image = SKBitmap.Decode((byte[])Assert.Single(Sql(Images, "SELECT 圖片 FROM 圖片資料庫").Rows.Cast<DataRow>())[0]);
        Assert.Equal((1920, 1080), (image.Width, image.Height));
    }

    [Fact]
    public void Recording_PlaysBackWithItsProgress_AndStopsAtTheCap()
    {
        Environment.SetEnvironmentVariable("FARM_MIC", Voice(5));
        var output = Run(Composer.Concat(new[] { "click 新增錄音", "click 錄音開始", "wait 2", "click 錄音結束", "click playPauseButton",
            "wait 1", "show", "wait 3", "show", "slide progressBar 0.5", "show", "click 刪除錄音", "show",
            "click 新增錄音", "click 錄音頁叉叉", "show", "click 新增錄音", "click StartRecording", "wait 181", "show" }).ToArray());
        var blocks = output.Split("Canvas\n");
        Assert.Contains("timeText \"00:01 / 00:03\"", blocks[1]);
        Assert.Matches(@"progressBar \[slider 0\.3\d\]", blocks[1]);
        Assert.Contains("progressBar [slider 0.00]", blocks[2]);
        Assert.Contains("timeText \"00:01 / 00:03\"", blocks[3]);
        Assert.Contains("錄音紐", blocks[4]);
        Assert.DoesNotContain("錄音顯示", blocks[4]);
        Assert.Contains("\n  返回紐 [image", blocks[5]);
        Assert.Contains("\n  主頁\n", blocks[5]);
        Assert.Contains("timeText \"00:00 / 03:01\"", blocks[6]);
    }

    [Fact]
    public void LeavingTheComposer_AsksFirstOnlyWhenSomethingWasEntered()
    {
        Assert.Contains("貼文面", Shown(Run(Composer.Concat(new[] { "click 返回紐", "show" }).ToArray())));
        var output = Run(Composer.Concat(Pick(Photo("a.jpg", 40, 30))).Concat(new[] { "click 返回紐", "show", "click 彈跳否", "show",
            "click 照片選擇", "click 開啟相機", "click 返回紐", "show", "click 返回紐", "click 彈跳是", "show" }).ToArray());
        var blocks = output.Split("Canvas\n");
        Assert.Contains("彈跳文字 \"有讀取到內容，是否要放棄編輯\"", blocks[1]);
        Assert.Contains("縮圖Array [image 196x196]", blocks[2]);
        Assert.Contains("主頁", blocks[3]);
        Assert.DoesNotContain("拍頁", blocks[3]);
        Assert.Contains("貼文面", blocks[4]);
    }

    // Five posts of the signed-in user, numbered 1 (oldest) to 5; post 5 has two photos and a recording.
    void SeedPosts()
    {
        var uid = Sql(MainDb, "SELECT 使用者UID FROM 使用者資料表").Rows[0][0];
        var jpeg = File.ReadAllBytes(Photo("a.jpg", 400, 300));
        Environment.SetEnvironmentVariable("FARM_MIC", null);
        for (int i = 1; i <= 5; i++)
        {
            string number = $"A-{Today}-0000000{i}", sound = i == 5 ? "V00000000" : "";
            Sql(MainDb, "INSERT INTO 貼文控制表 (控制表單號, 時間, 內容, 錄音流水號, 地點1, 地點2, UID, 圖片資料庫, 錄音資料庫) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8)",
                number, $"{Today}-12000{i}", "第" + i + "篇", sound, "雲林縣", "斗六市", uid, "圖片資料庫01", "錄音資料庫01");
            for (int p = 0; p < (i == 5 ? 2 : 1); p++) Sql(Images, "INSERT INTO 圖片資料庫 VALUES (@p0, @p1, @p2)", $"P0000000{i}{p}", jpeg, number);
        }
        var clip = AudioClip.Create("wav", 44100 * 3, 1, 44100, false);
        Sql(Sounds, "INSERT INTO 錄音資料庫 VALUES (@p0, @p1, @p2)", "V00000000", WavUtility.FromAudioClip(clip), $"A-{Today}-00000005");
    }

    [Fact]
    public void PostsList_ShowsNewestFirst_PagesPhotos_PlaysTheRecording_AndSwapsPostsAsItScrolls()
    {
        Run(NewUser);
        SeedPosts();
        var output = Run("click 開啟貼文", "show", "drag Post_0/相片 -300 0", "wait 1", "click Post_0/顯示錄音/按鈕", "wait 1", "show",
            "click 回主畫面", "click 開啟貼文", "scroll buttonscroll1 -500 0.05", "show", "scroll buttonscroll1 500 0.95", "show");
        var blocks = output.Split("Canvas\n");
        string Post(string block, string name) { var at = block.IndexOf(name + "\n"); var end = block.IndexOf("Post_", at + 1); return block[at..(end < 0 ? ^0 : end)]; }
        Assert.Contains("相片數 \"1/2\"", Post(blocks[1], "Post_0"));
        Assert.Contains("內容 \"第5篇\"", Post(blocks[1], "Post_0"));
        Assert.Contains($"時間 \"{Today[..4]}/{Today[4..6]}/{Today[6..]}-12:00:05\"", Post(blocks[1], "Post_0"));
        Assert.Contains("內容 \"第4篇\"", Post(blocks[1], "Post_1"));
        Assert.Contains("相片數 \"2/2\"", blocks[2]);
        Assert.Contains("時間 \"00:01 / 00:03\"", blocks[2]);
        Assert.Matches("時間軸 \\[slider 0\\.3\\d\\]", blocks[2]);
        Assert.Equal(new[] { "Post_1", "Post_2", "Post_3" }, blocks[3].Split('\n').Where(l => l.Trim().StartsWith("Post_")).Select(l => l.Trim()));
        Assert.Equal(new[] { "Post_0", "Post_1", "Post_2" }, blocks[4].Split('\n').Where(l => l.Trim().StartsWith("Post_")).Select(l => l.Trim()));
        Run("click 開啟貼文", "drag Post_0/相片 -300 0", "drag Post_0/相片 300 0", "drag Post_1/相片 -50 0", "wait 2");
        float Page(string post) => Engine.All(true).First(g => Engine.PathOf(g).EndsWith(post + "/相片")).GetComponent<UnityEngine.UI.ScrollRect>().horizontalNormalizedPosition;
        Assert.Equal((0f, 0f), (Page("Post_0"), Page("Post_1")));
    }

    [Fact]
    public void DeletingAPost_RemovesItsRowPhotosAndRecording()
    {
        Environment.SetEnvironmentVariable("FARM_MIC", Voice(2));
        var photo = Photo("a.jpg", 40, 30);
        var recording = new[] { "click 新增錄音", "click StartRecording", "wait 1", "click StopRecording" };
        Run(Submit(Pick(photo).Concat(recording).ToArray()));
        Sql(MainDb, "UPDATE 資料庫控制表 SET 資料庫鎖定 = 1");
        Sql(MainDb, "INSERT INTO 資料庫控制表 VALUES (@p0, 0), (@p1, 0)", "圖片資料庫02", "錄音資料庫02");
        var output = Run(Reopen.Concat(Pick(photo)).Concat(recording).Concat(new[] { "click 新增貼文", "wait 1", "click buttonPrefab1(Clone)/刪除", "show",
            "click 刪除否", "show", "click buttonPrefab1(Clone)/刪除", "click 刪除是", "show" }).ToArray());
        var blocks = output.Split("Canvas\n");
        Assert.Contains("刪除面板", blocks[1]);
        Assert.Equal(2, blocks[2].Split('\n').Count(l => l.Contains("buttonPrefab1(Clone)")));
        Assert.Equal(1, Shown(output).Split('\n').Count(l => l.Contains("buttonPrefab1(Clone)")));
        Assert.Equal($"A-{Today}-00000001", Assert.Single(Sql(MainDb, "SELECT 控制表單號 FROM 貼文控制表").Rows.Cast<DataRow>())[0]);
        Assert.Equal((1, 1), (Sql(Images, "SELECT * FROM 圖片資料庫").Rows.Count, Sql(Sounds, "SELECT * FROM 錄音資料庫").Rows.Count));
        Assert.Equal(0, Sql(Db("圖片資料庫02"), "SELECT * FROM 圖片資料庫").Rows.Count);
        Assert.Equal(0, Sql(Db("錄音資料庫02"), "SELECT * FROM 錄音資料庫").Rows.Count);
    }

    [Fact]
    public void DeletingTheAccount_RemovesItsRowPostsPhotosRecordingsAndSignIn()
    {
        Environment.SetEnvironmentVariable("FARM_MIC", Voice(2));
        var output = Run(Submit(Pick(Photo("a.jpg", 40, 30)).Concat(new[] { "click 新增錄音", "click StartRecording", "wait 1", "click StopRecording" }).ToArray())
            .Concat(new[] { "click 開啟編輯", "click 刪除使用者", "click 編輯是", "show" }).ToArray());
        Assert.Contains("登入1", Shown(output));
        foreach (var (db, table) in new[] { (MainDb, "使用者資料表"), (MainDb, "貼文控制表"), (Images, "圖片資料庫"), (Sounds, "錄音資料庫") })
            Assert.Equal(0, Sql(db, "SELECT * FROM " + table).Rows.Count);
        Assert.DoesNotContain("@jallalin.com", File.ReadAllText(Path.Combine(data, "auth.json")));
    }

    [Fact]
    public void TestSQL_IsTrueForADatabaseItCanOpen_AndFalseWithTheErrorLogged()
    {
        SQL_Module.TestSQL(Db("圖片資料庫01"));
        Assert.True(SQL_Module.T_SQL);
        SQL_Module.TestSQL(Db("nosuchfolder/db"));
        Assert.False(SQL_Module.T_SQL);
        Assert.Contains(Engine.Errors, e => e.StartsWith("Error: SQL Connection Error: "));
    }
}
