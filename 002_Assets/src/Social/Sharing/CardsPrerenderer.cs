/*
 * Walks every card definition in LeveledCardPresets and, for each level from 1 to the card's max
 * level, renders a share image through CardScreenshotRenderer. It saves each image as a PNG and
 * writes a matching HTML page. That page carries Open Graph meta tags for the image and a script
 * that sends visitors to an app or store link. The work runs as a coroutine that waits one frame
 * after each render. Files go under RootPath/v{VersionId}/ beside the project's data folder, with
 * pages in an html/ subfolder. The PNG path, HTML path and image URL all take the same file name
 * from ShadowDeckSharingManager.GetFilenameWithoutExtension, so each page points at its own image.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DorlaVia.Utils;
using System.Collections;
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Utils;
using System.Collections.Generic;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using I2.Loc;
using System.IO;

namespace Social.Sharing
{
    [System.Serializable]
    public class CardsPrerenderer
    {
        /// <summary>
        /// Relative to the folder above Application.dataPath. GetDirectoryPath adds a per-version
        /// subfolder to it.
        /// </summary>
        public string RootPath = "Assets/Export/ShareCardDetail/";

        /// <summary>
        /// Supplies the rendered textures. Its TextureWidth and TextureHeight also go into the
        /// og:image size tags.
        /// </summary>
        private CardScreenshotRenderer CardScreenshotRenderer;

        public CardsPrerenderer(CardScreenshotRenderer cardScreenshotRenderer)
        {
            this.CardScreenshotRenderer = cardScreenshotRenderer;
        }

        public IEnumerator RenderAllCards()
        {
            // Forces English so GetLocalizedName fills the page titles in English. The language is
            // not restored afterwards.
            LocalizationManager.CurrentLanguage = "English";

            // Create the directories.
            Directory.CreateDirectory(GetDirectoryPath());
            // Directory.CreateDirectory also builds any missing parent folders, and it does
            // nothing if the folder already exists.
            Directory.CreateDirectory(GetHTMLDirectoryPath());

            for(int i = 0; i < Singleton<LeveledCardPresets>.Instance.CardDefinitions.Length; i++)
            {
                CardDefinition def = Singleton<LeveledCardPresets>.Instance.CardDefinitions[i];
                // Example: a card whose max level is 3 yields renders at levels 1, 2 and 3.
                // Because level is always 1 or more, RenderCard shows each card as an opponent
                // card at that level.
                int maxLvl = CardUpgradeConstants.GetMaxLevel(def);

                for(int level = 1; level <= maxLvl; level++)
                {
                    Texture2D renderedCard = CardScreenshotRenderer.RenderCard(def, level);

                    // Waits one frame between the render and the save. A full run takes as many
                    // frames as there are card levels in total.
                    yield return null;

                    // Earlier files with the same name are overwritten: WriteAllBytes replaces the
                    // file, and the StreamWriter is opened with append set to false.
                    SaveTexture(renderedCard, def.ID, level);
                    GenerateHTML(def, level);
                }
            }
        }

        private void SaveTexture(Texture2D targetTexture, CardID cardID, int level)
        {
            string filePath = GetPNGPath(cardID, level);
            File.WriteAllBytes(filePath, targetTexture.EncodeToPNG());
        }

        private void GenerateHTML(CardDefinition cardDef, int level)
        {
            using(StreamWriter writer = new StreamWriter(GetHTMLPath(cardDef.ID, level), false))
            {
                writer.WriteLine("<html prefix=\"og: http://ogp.me/ns#\">");
                writer.WriteLine("<head>");
                // Uses the StreamWriter.WriteLine format overload, so {0} is filled from the
                // second argument.
                writer.WriteLine("<title>{0}</title>", Singleton<ShadowDeckSharingManager>.Instance.PageTitle);
                writer.WriteLine(String.Format("<meta property=\"fb:app_id\" content=\"{0}\" />", Singleton<ShadowDeckSharingManager>.Instance.FacebookAppId));
                writer.WriteLine(String.Format("<meta property=\"og:url\" content=\"{0}\" />", Singleton<ShadowDeckSharingManager>.Instance.GetHTMLURL(cardDef.ID, level)));
                writer.WriteLine("<meta property=\"og:type\" content=\"website\" />");
                // PostTitle is used as a format string, with {0} set to the localized card name
                // and {1} to the level.
                writer.WriteLine("<meta property=\"og:title\" content=\"{0}\" />", String.Format(Singleton<ShadowDeckSharingManager>.Instance.PostTitle, cardDef.GetLocalizedName(), level));
                writer.WriteLine("<meta property=\"og:description\" content=\"{0}\" />", Singleton<ShadowDeckSharingManager>.Instance.PostDesc);
                // GetPNGURL must resolve to the file that SaveTexture wrote. Both build the same
                // file name and differ only in the root.
                writer.WriteLine("<meta property=\"og:image\" content=\"{0}\" />", GetPNGURL(cardDef.ID, level));
                writer.WriteLine("<meta property=\"og:image:width\" content=\"{0}\" />", CardScreenshotRenderer.TextureWidth);
                writer.WriteLine("<meta property=\"og:image:height\" content=\"{0}\" />", CardScreenshotRenderer.TextureHeight);
                writer.WriteLine("</head>");
                writer.WriteLine("<body>");
                writer.WriteLine("    <p>Please wait...</p>");
                writer.WriteLine("    <script src=\"https://code.jquery.com/jquery-3.1.1.slim.min.js\" integrity=\"sha256-/SIrNqv8h6QGKDuNoLGA4iret+kyesCkHGzVUUV0shc=\"");
                writer.WriteLine("        crossorigin=\"anonymous\"></script>");
                writer.WriteLine("    <script src=\"/js/ua-parser-min.js\"></script>");
                writer.WriteLine("    <script src=\"/js/redirect-min.js?version=1.0.0.1551426483336\"></script>");
                writer.WriteLine("    <script type=\"text/javascript\">");
                // appURL.setData configures the redirect script loaded above. It has a global
                // section and per-platform sections, and the android package is the running app's
                // Application.identifier.
                writer.WriteLine("        appURL.setData(");
                writer.WriteLine("            {");
                writer.WriteLine("                \"global\":");
                writer.WriteLine("                {");
                writer.WriteLine(String.Format("                    \"appName\": \"{0}\", ", Singleton<ShadowDeckSharingManager>.Instance.PageTitle));
                writer.WriteLine(String.Format("                    \"fallback\": \"{0}\"", Singleton<ShadowDeckSharingManager>.Instance.GooglePlayLink));
                writer.WriteLine("                }, ");

                writer.WriteLine("                \"ios\": ");
                writer.WriteLine("                { ");
                writer.WriteLine("                    \"iphone\": ");
                writer.WriteLine("                    { ");
                writer.WriteLine("                        \"app\": null,");
                writer.WriteLine(String.Format("                        \"fallback\": \"{0}\"", Singleton<ShadowDeckSharingManager>.Instance.AppleStoreLink));
                writer.WriteLine("                    },");

                writer.WriteLine("                    \"ipad\": ");
                writer.WriteLine("                    { ");
                writer.WriteLine("                        \"app\": null, ");
                writer.WriteLine("                        \"fallback\": null ");
                writer.WriteLine("                    } ");
                writer.WriteLine("                }, ");


                writer.WriteLine("                \"android\": ");
                writer.WriteLine("                { ");
                writer.WriteLine(String.Format("                    \"package\": \"{0}\", ", Application.identifier));
                writer.WriteLine(String.Format("                    \"fallback\": \"{0}\"", Singleton<ShadowDeckSharingManager>.Instance.GooglePlayLink));
                writer.WriteLine("                }, ");

                writer.WriteLine("            }),");
                // Hands appURL.onDocumentReady to the jQuery ready handler, so the redirect starts
                // once the page has loaded.
                writer.WriteLine("            $(document).ready(appURL.onDocumentReady)");
                writer.WriteLine("    </script>");
                writer.WriteLine("</body>");
                writer.WriteLine("</html>");
            }
        }

        private string GetDirectoryPath()
        {
            // Example: with the default RootPath and a VersionId of 5, this gives dataPath +
            // "/../Assets/Export/ShareCardDetail/v5/".
            return Application.dataPath + "/../" + RootPath + "v" + Singleton<ShadowDeckSharingManager>.Instance.VersionId + "/";
        }

        private string GetPNGPath(CardID cardID, int level)
        {
            return GetDirectoryPath() + Singleton<ShadowDeckSharingManager>.Instance.GetFilenameWithoutExtension(cardID, level) + ".png";
        }

        private string GetHTMLDirectoryPath()
        {
            return GetDirectoryPath() + "html/";
        }

        private string GetHTMLPath(CardID cardID, int level)
        {
            return GetHTMLDirectoryPath() + Singleton<ShadowDeckSharingManager>.Instance.GetFilenameWithoutExtension(cardID, level) + ".html";
        }

        private string GetPNGURL(CardID cardID, int level)
        {
            // Mirrors the local layout under RootURL: the version folder, then the PNG file name,
            // with no html/ segment.
            return Singleton<ShadowDeckSharingManager>.Instance.RootURL + "v" + Singleton<ShadowDeckSharingManager>.Instance.VersionId + "/" 
                    + Singleton<ShadowDeckSharingManager>.Instance.GetFilenameWithoutExtension(cardID, level) + ".png";
        }
    }
}
