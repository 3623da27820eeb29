using Core.SettingService;
using FuncLib.PublicService;
using System.IO;

namespace Core.Tests
{
    /// <summary>
    /// Fresh data for each test: no settings or accounts files.
    /// </summary>
    public static class TestEnvironment
    {
        public static void ResetData()
        {
            if (Directory.Exists(PathService.DataPath))
            {
                Directory.Delete(PathService.DataPath, true);
            }
            SoftSetting.Reload();
            AccountService.AccountService.Load();
        }
    }
}
