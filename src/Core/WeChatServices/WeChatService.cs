using FuncLib.PublicService;
using FuncLib.TemService;
using Core.StaticConfig;
using ModelService;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;

namespace Core.WeChatServices
{
    /// <summary>
    /// Where the share jobs send to.
    /// </summary>
    public enum ShareTarget
    {
        Contact,
        GroupChat,
        Moments,
    }

    /// <summary>
    /// WeChat inside the emulator, through XiaoYaoService.
    /// </summary>
    public static partial class WeChatService
    {
        public static bool CheckWeChatApkInstall()
        {
            return XiaoYaoService.Shell("pm list packages").Split('\n').Any(t => t.Trim() == "package:" + WeChatConfig.Package);
        }

        /// <summary>
        /// Installs Res/weixin.apk, which the user puts there.
        /// </summary>
        public static void SetupWeChatApk()
        {
            XiaoYaoService.Install(Path.Combine(PathService.ResPath, WeChatConfig.ApkFileName));
        }

        public static void ClearWeChatData()
        {
            XiaoYaoService.Shell("pm clear " + WeChatConfig.Package);
        }
    
        /// <summary>
        /// Posts text to Moments with up to nine of the images, or text alone when there are none.
        /// </summary>
        public static void PostMoments(string text, List<string> images)
        {
            if (XiaoYaoService.ExistFolder(WeChatConfig.PicturesPath))
            {
                XiaoYaoService.DeleteFolder(WeChatConfig.PicturesPath);
            }
            XiaoYaoService.Shell("mkdir -p " + WeChatConfig.PicturesPath);
            var pictures = images.Take(9).ToList();
            foreach (var image in pictures)
            {
                XiaoYaoService.Push(image, WeChatConfig.PicturesPath);
                XiaoYaoService.Shell("am broadcast -a android.intent.action.MEDIA_SCANNER_SCAN_FILE -d file://" + WeChatConfig.PicturesPath + Path.GetFileName(image));
            }
            XiaoYaoService.StartActivity(WeChatConfig.SnsTimeLineUI);
            if (pictures.Count == 0)
            {
                XiaoYaoService.Swipe(WeChatConfig.MomentsCamera, WeChatConfig.MomentsCamera, 1500);
            }
            else
            {
                XiaoYaoService.Tap(WeChatConfig.MomentsCamera);
                XiaoYaoService.Tap(WeChatConfig.MomentsFromAlbum);
                for (int i = 0; i < pictures.Count; i++)
                {
                    XiaoYaoService.Tap(new Point(WeChatConfig.AlbumFirstCheck.X + i % 4 * WeChatConfig.AlbumCellSize, WeChatConfig.AlbumFirstCheck.Y + i / 4 * WeChatConfig.AlbumCellSize));
                }
                XiaoYaoService.Tap(WeChatConfig.AlbumDone);
            }
            XiaoYaoService.Tap(WeChatConfig.MomentsTextField);
            XiaoYaoService.InputText(text);
            XiaoYaoService.Tap(WeChatConfig.MomentsPublish);
        }

        /// <summary>
        /// Comments on the next post of the timeline; index 0 opens the timeline.
        /// </summary>
        public static void CommentMoments(string text, int index)
        {
            OpenNextPost(index);
            XiaoYaoService.Tap(WeChatConfig.CommentButton);
            XiaoYaoService.InputText(text);
            XiaoYaoService.Tap(WeChatConfig.SendComment);
        }

        /// <summary>
        /// Likes the next post of the timeline; index 0 opens the timeline.
        /// </summary>
        public static void LikeMoments(int index)
        {
            OpenNextPost(index);
            XiaoYaoService.Tap(WeChatConfig.LikeButton);
        }

        /// <summary>
        /// Finds the favourite, public account or contact called name and shares it to target.
        /// </summary>
        public static void Share(ShareFunOperation what, string name, ShareTarget target)
        {
            if (what == ShareFunOperation.推荐收藏)
            {
                XiaoYaoService.StartActivity(WeChatConfig.FavoriteIndexUI);
                XiaoYaoService.Tap(WeChatConfig.FavoriteSearch);
            }
            else
            {
                XiaoYaoService.StartActivity(WeChatConfig.LauncherUI);
                XiaoYaoService.Tap(WeChatConfig.MainSearch);
            }
            XiaoYaoService.InputText(name);
            XiaoYaoService.Tap(WeChatConfig.FirstResult);
            XiaoYaoService.Tap(WeChatConfig.MoreMenu);
            if (target == ShareTarget.Moments)
            {
                XiaoYaoService.Tap(WeChatConfig.MenuShareMoments);
                XiaoYaoService.Tap(WeChatConfig.MomentsPublish);
                return;
            }
            XiaoYaoService.Tap(WeChatConfig.MenuSendToFriend);
            if (target == ShareTarget.GroupChat)
            {
                XiaoYaoService.Tap(WeChatConfig.SelectGroupChat);
            }
            XiaoYaoService.Tap(WeChatConfig.SelectFirstContact);
            XiaoYaoService.Tap(WeChatConfig.ConfirmSend);
        }

        private static void OpenNextPost(int index)
        {
            if (index == 0)
            {
                XiaoYaoService.StartActivity(WeChatConfig.SnsTimeLineUI);
            }
            XiaoYaoService.Swipe(WeChatConfig.ScrollFrom, WeChatConfig.ScrollTo, 500);
            XiaoYaoService.Tap(WeChatConfig.PostActionButton);
        }
    }
}
