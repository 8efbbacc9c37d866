// Scene 0: the start, sign-in, the main screen and the account (jobs 1-14 and 17).
using System;
using System.IO;
using System.Linq;
using Xunit;

public class LoginTests : Farm
{
    [Fact]
    public void Start_ShowsTheLoginPage_OrTheUpdatePanelWhenTheVersionMatchesNeitherColumn()
    {
        var screen = Shown(Run("show"));
        Assert.Contains("登入頁", screen);
        Assert.DoesNotContain("更新面", screen);

        Sql(MainDb, "UPDATE 版本號管理 SET 安卓系統版本號 = @p0, 安卓送審版本號 = @p1", "2.0.0", "2.1.0");
        var output = Run("show", "click 快速前往");
        Assert.Contains("更新面", Shown(output));
        Assert.DoesNotContain("登入頁", Shown(output));
        Assert.Contains("OpenURL https://play.google.com/store/apps/details?id=com.jallalin.sfj", output);
    }

    [Fact]
    public void Screenshot_IsWrittenToTheDataFolder_InBothScenes()
    {
        Run("click 截圖");
        var shot = Assert.Single(Directory.GetFiles(data, "screenshot_*.png"));
        Assert.Matches(@"screenshot_\d{8}_\d{6}\.png$", shot);
        File.Delete(shot);
        Run("click 新增貼文", "click 截圖");
        Assert.Single(Directory.GetFiles(data, "screenshot_*.png"));
    }

    [Fact]
    public void Register_MakesAnUnusedIdAndItsUserRow_ThenAsksForTheFirstProfile()
    {
        var screen = Shown(Run("click 註冊", "show"));
        Assert.Contains("輸入面", screen);
        var user = Assert.Single(Sql(MainDb, "SELECT 驗證碼, 暱稱, 重設密碼, GOOGLE登入 FROM 使用者資料表").Rows.Cast<System.Data.DataRow>());
        Assert.Matches("^[a-z0-9]{10}$", (string)user[0]);
        Assert.Equal(new object[] { "遊客", true, false }, user.ItemArray.Skip(1));
        Assert.Contains(user[0] + "@jallalin.com", File.ReadAllText(Path.Combine(data, "auth.json")));
    }

    [Fact]
    public void FirstProfile_RefusesEmptyFields_ThenSavesAndOpensTheMainScreen()
    {
        var output = Run("click 註冊", "type 初姓名 王小明", "click 輸入確認", "show", "click 再次輸入", "show",
            "type 初電話 0912345678", "type 初地址 臺南市東區", "click 輸入確認", "show");
        var blocks = output.Split("Canvas\n");
        Assert.Contains("輸入問題 \"輸入資訊皆不能為空白\"", blocks[1]);
        Assert.Contains("初姓名 [input \"王小明\"]", blocks[2]);
        Assert.Contains("主畫面", blocks[3]);
        Assert.Equal(new object[] { "王小明", "0912345678", "臺南市東區" }, Sql(MainDb, "SELECT 暱稱, 電話, 地址 FROM 使用者資料表").Rows[0].ItemArray);
    }

    [Fact]
    public void IdLogin_NeedsAKnownId_AndLandsOnTheMainScreenAfterARestart()
    {
        Run(NewUser.Append("click 強制登出").ToArray());
        var id = (string)Sql(MainDb, "SELECT 驗證碼 FROM 使用者資料表").Rows[0][0];
        var output = Run("click ID登入", "click ID登入Y", "show", "type 密碼 nosuchid", "click ID登入Y", "show", "type 密碼 %", "click ID登入Y", "show",
            "click ID登入N", "show",
            "click ID登入", "type 密碼 " + id, "click ID登入Y", "show");
        var blocks = output.Split("Canvas\n");
        Assert.Contains("錯誤訊息2_lb \"未輸入ID\"", blocks[1]);
        Assert.Contains("錯誤訊息2_lb \"查無ID\"", blocks[2]);
        Assert.Contains("錯誤訊息2_lb \"查無ID\"", blocks[3]);
        Assert.Contains("登入1", blocks[4]);
        Assert.Contains("主畫面", blocks[5]);
        Assert.DoesNotContain("登入頁", blocks[5]);
    }

    [Fact]
    public void GoogleSignIn_MakesOneUserRowPerAccount_AndFailsWithoutAnAccount()
    {
        Assert.Contains("錯誤訊息2_lb \"No Google account", Shown(Run("click SignInWithGoogle", "show")));
        Environment.SetEnvironmentVariable("FARM_GOOGLE_ACCOUNT", "farmer@gmail.com");
        Assert.Contains("輸入面", Shown(Run("click SignInWithGoogle", "show")));
        Run("click 強制登出", "click SignInWithGoogle");
        var user = Assert.Single(Sql(MainDb, "SELECT 暱稱, GOOGLE登入, 重設密碼 FROM 使用者資料表").Rows.Cast<System.Data.DataRow>());
        Assert.Equal(new object[] { "GOOGLE遊客", true, false }, user.ItemArray);
    }

    [Fact]
    public void GuestSignIn_InsertsAGuestRow()
    {
        Assert.Contains("輸入面", Shown(Run("click 遊客登入", "show")));
        Assert.Equal(new object[] { "遊客", "", false }, Sql(MainDb, "SELECT 暱稱, 驗證碼, GOOGLE登入 FROM 使用者資料表").Rows[0].ItemArray);
    }

    [Fact]
    public void MainScreen_ShowsTodayAndItsAlmanac()
    {
        var screen = Shown(Run(NewUser.Append("show").ToArray()));
        var now = DateTime.Now;
        Assert.Contains($"今日日期 \"今天是 {now.Year} 年 {now.Month:D2} 月 {now.Day:D2} 日，", screen);
        Assert.Matches("農曆日期 \"農曆 ..年.{1,2}月..\"", screen);
        Assert.Matches(@"沖煞 ""冲 .\(( \d+歲)+\)  煞 .方""", screen);
        Assert.Matches("宜 \"(.+ )+\"", screen);
        Assert.Matches("忌 \"(.+ )+\"", screen);
        Assert.Matches("節氣 \"..•.+\"", screen);
        Assert.Matches("侯 \".. [初二三]候\"", screen);
    }

    [Fact]
    public void News_FillsTheFiveNewestRows_AndOpensOneInTheWebView()
    {
        var main = Shown(Run(NewUser.Append("show").ToArray()));
        var news = File.ReadLines(Path.Combine(AppContext.BaseDirectory, "news.tsv")).Select(l => l.Split('\t')).ToArray();
        Assert.Equal(5, main.Split('\n').Count(l => l.Contains("新聞標題 \"")));
        Assert.Contains($"新聞日期 \"{news[0][0]}\"", main);
        var id = (string)Sql(MainDb, "SELECT 驗證碼 FROM 使用者資料表").Rows[0][0];
        var output = Run("click 強制登出", "click ID登入", "type 密碼 " + id, "click ID登入Y", "click 新聞按鈕#2", "show", "click 回主畫面", "show");
        Assert.Single(output.Split('\n'), l => l.StartsWith("UniWebView https://www.moa.gov.tw/theme_data.php?theme=news&sub_theme=agri&id="));
        Assert.Contains("介紹面", output.Split("Canvas\n")[1]);
        Assert.DoesNotContain("UniWebView", Shown(output));
    }

    [Fact]
    public void Videos_SkipDeletedAndPrivateOnes_AndFetchTheNextPage()
    {
        var output = Run(NewUser.Concat(new[] { "show", "click 氣象按鈕#5" }).ToArray());
        var titles = output.Split('\n').Where(l => l.Contains("氣象標題 \"")).ToArray();
        Assert.Equal(5, titles.Length);
        Assert.DoesNotContain(titles, t => t.Contains("Deleted video") || t.Contains("Private video"));
        var videos = File.ReadLines(Path.Combine(AppContext.BaseDirectory, "playlist.tsv")).Select(l => l.Split('\t'))
            .Where(v => v[1] != "Deleted video" && v[1] != "Private video").Take(5).ToArray();
        Assert.Equal(videos.Select(v => $"氣象標題 \"{v[1]}\""), titles.Select(t => t.Trim()));
        Assert.Contains($"UniWebView https://www.youtube.com/watch?v={videos[4][0]} frame", output);
    }
    [Fact]
    public void IntroPages_OpenTheirAddresses_AndTheMainScreenClosesTheWebView()
    {
        var output = Run(NewUser.Concat(new[] { "click 介紹1", "click 回主畫面", "click 介紹2", "click 回主畫面", "click 介紹3", "show", "click 回主畫面", "show" }).ToArray());
        foreach (var page in new[] { "協會", "行動", "分解菌" }) Assert.Contains("UniWebView https://example.com/" + page + " frame (0, 0, 1080, 2130)", output);
        Assert.Contains("UniWebView", output.Split("Canvas\n")[1]);
        Assert.Contains("主畫面", Shown(output));
        Assert.DoesNotContain("UniWebView", Shown(output));
    }

    [Fact]
    public void EditProfile_SavesOnYes_KeepsOnNo_AndShowsTheEmail()
    {
        var output = Run(NewUser.Concat(new[] { "click 開啟編輯", "type 姓名 陳大文", "click 使用者_修改暱稱", "click 編輯否",
            "show", "click 使用者_修改暱稱", "click 編輯是", "click 使用者_顯示資料", "type 電話 0987654321", "click 使用者_修改暱稱", "click 修改暱稱返回", "show" }).ToArray());
        var id = (string)Sql(MainDb, "SELECT 驗證碼 FROM 使用者資料表").Rows[0][0];
        Assert.Contains("綁定紐 [image 0x0] [not interactable]", output);
        Assert.Contains("姓名 [input \"陳大文\"]", output.Split("Canvas\n")[1]);
        Assert.Equal(new object[] { "陳大文", "0912345678" }, Sql(MainDb, "SELECT 暱稱, 電話 FROM 使用者資料表").Rows[0].ItemArray);
        Assert.Contains($"信箱_lb \"{id}@jallalin.com\"", Shown(output));
        Assert.Contains("編輯頁1", Shown(output));
    }

    [Fact]
    public void BindId_LetsAGoogleUserLogInWithTheirId()
    {
        Environment.SetEnvironmentVariable("FARM_GOOGLE_ACCOUNT", "farmer@gmail.com");
        var output = Run("click SignInWithGoogle", "click 開啟編輯", "show", "click 綁定紐", "click 編輯是", "show", "click 登出使用者", "click 編輯是");
        Assert.DoesNotContain("綁定紐 [image 0x0] [not interactable]", output.Split("Canvas\n")[1]);
        Assert.Contains("綁定紐 [image 0x0] [not interactable]", Shown(output));
        var user = Sql(MainDb, "SELECT 驗證碼, 重設密碼, 使用者UID FROM 使用者資料表").Rows[0];
        Assert.Equal(true, user[1]);
        Environment.SetEnvironmentVariable("FARM_GOOGLE_ACCOUNT", null);
        Assert.Contains("輸入面", Shown(Run("click ID登入", "type 密碼 " + user[0], "click ID登入Y", "show")));
    }

    [Fact]
    public void LogOut_ReturnsToTheLoginPage()
    {
        var output = Run(NewUser.Concat(new[] { "click 開啟編輯", "click 登出", "click 編輯是", "show" }).ToArray());
        Assert.Contains("登入1", Shown(output));
        Assert.DoesNotContain("編輯頁", Shown(output));
        Assert.Contains("登入1", Shown(Run("show")));
    }
}
