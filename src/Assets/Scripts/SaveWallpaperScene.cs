/*
 * Shows wallpaper thumbnails, opens one at full size, copies the chosen resolution into a folder
 * under the user's Pictures directory, and can set it as the Windows desktop background. Awake
 * loads each thumbnail from disk and names its GameObject after the image, which showBigImage
 * later reads back as imageName. setPictureResolution then stores the resolution suffix, and
 * getFullName joins the two, so SetWallpaper only works after both steps. The two panels are
 * toggled as opposites by changeState, and the back button either closes the big view or hides the
 * whole screen.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.IO;
using System;
using System.Runtime.InteropServices;

namespace game
{
    public class SaveWallpaperScene : MonoBehaviour
    {
        /// <summary>
        /// Win32 SystemParametersInfo action that sets the desktop wallpaper from a file path
        /// passed as vParam.
        /// </summary>
        private static readonly uint SPI_SETDESKWALLPAPER = 20;

        /// <summary>
        /// Writes the new wallpaper to the user profile so it persists.
        /// </summary>
        private static readonly uint SPIF_UPDATEINIFILE = 0x01;
        /// <summary>
        /// Broadcasts the settings change so the desktop repaints immediately.
        /// </summary>
        private static readonly uint SPIF_SENDWININICHANGE = 0x02;

        [DllImport("user32.dll", EntryPoint = "SystemParametersInfo",
         CharSet = CharSet.Auto)]
        private static extern int SystemParametersInfo(uint action,
         uint uParam, String vParam, uint winIni);

        private string resource_path = "assets/wallpapers/";
        public GameObject SmallePicturesPanel;
        public GameObject BigPicturePanel;
        public Toggle toggle1;
        public Toggle toggle2;
        public Image BigPicture;
        public Button setWallPapersButton;
        public List<Image> small_images;
        public Text text;
        public List<string> image_names;

        private string document_path;
        private string imageName;
        private string resolution;

        private string saveWallpaper_str;
        private string selectSize_str;

        void Awake()
        {
            document_path = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
            saveWallpaper_str = TextReplaceController.getTextByKey("saveWallpaper");
            selectSize_str = TextReplaceController.getTextByKey("selectSize");
            document_path = Path.Combine(document_path, "NewYankee5_Wallpapers");
            Directory.CreateDirectory(document_path);
            // Only the first min(small_images, image_names) thumbnails get a sprite; surplus
            // images keep whatever sprite they had.
            for (int i = 0; i < small_images.Count; i++)
            {
                if (image_names.Count > i)
                {
                    small_images[i].sprite = CommonIncludes.LoadNewSprite(resource_path + image_names[i] + "(1920x1080).jpg");
                    small_images[i].name = image_names[i];
                }
            }
        }

        void OnEnable()
        {
            hideBigImage();
        }

        public void showBigImage(Image image)
        {
            // The thumbnail's GameObject name was set to the image name in Awake, so it is the key
            // for building file names.
            imageName = image.name;
            BigPicture.sprite = image.sprite;
            // Toggles are cleared and the set button disabled so a resolution must be picked
            // before SetWallpaper has a full name to use.
            toggle1.isOn = false;
            toggle2.isOn = false;
            setWallPapersButton.interactable = false;
            changeState(true);
            text.text = selectSize_str;
        }

        public void hideBigImage()
        {
            changeState(false);
        }

        private void changeState(bool isBigButtonActiv)
        {
            // Plays a click on every panel switch, including the hide that OnEnable triggers.
            CSoundManager.buttonClick();
            BigPicturePanel.SetActive(isBigButtonActiv);
            SmallePicturesPanel.SetActive(!isBigButtonActiv);
        }

        public void setPictureResolution(string res)
        {
            text.text = saveWallpaper_str;
            // The prompt text changes even if the big view is closed, but nothing is stored or
            // copied then.
            if (!BigPicturePanel.activeSelf)
            {
                return;
            }
            resolution = res;
            if (!Directory.Exists(document_path))
            {
                Directory.CreateDirectory(document_path);
            }
            // For example, res "(1920x1080)" yields "<imageName>(1920x1080).jpg", the same file
            // the thumbnail was loaded from.
            string fullName = "/" + getFullName();
            // Copies only when the destination is absent and the source exists; an existing copy
            // is left as is.
            if ((!File.Exists(document_path + fullName)) && (File.Exists(resource_path + fullName)))
            {
                File.Copy(resource_path + fullName, document_path + fullName);
            }
            // Enabled regardless of whether a copy happened this call.
            setWallPapersButton.interactable = true;
        }

        public void onBackButtonPress()
        {
            if (BigPicturePanel.activeSelf)
            {
                hideBigImage();
            }
            else
            {
                gameObject.SetActive(false);
            }
        }

        public void goToFolder()
        {
            if (!Directory.Exists(document_path))
            {
                Directory.CreateDirectory(document_path);
            }
            System.Diagnostics.Process.Start(document_path);
        }

        string getFullName()
        {
            return imageName + resolution + ".jpg";
        }

        public void SetWallpaper()
        {
            // Backslash separator because the path is passed to the Windows API.
            string pictureLocation = document_path + @"\" + getFullName();
            SetWallpaper(pictureLocation);
        }



        private void SetWallpaper(string path)
        {
            SystemParametersInfo(SPI_SETDESKWALLPAPER, 0, path, SPIF_UPDATEINIFILE | SPIF_SENDWININICHANGE);
        }

    }
}
