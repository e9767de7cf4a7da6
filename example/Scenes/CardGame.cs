/*
 * Builds the card memory scene: a scaled canvas with twelve Card objects on a four-by-three table,
 * each playing the shared flip sound when clicked, plus fireworks, a result panel and an in-game
 * menu. CardGameController gets the six pictures and the panels, and the table line shows each
 * card as its picture, face down or gone.
 */
using System.Collections.Generic;
using System.Linq;
using CardGame;
using game;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Example
{
    public static partial class Scenes
    {
        // The card memory game: twelve cards face down on the table, six pictures, each on two cards.
        [Scene("CardGameScene")]
        static void CardGameScene()
        {
            MainCamera(5.4f);
            GameObject game = UI("CardGame");
            Add<Canvas>(game);
            game.transform.localScale = new Vector3(0.01f, 0.01f, 1f);
            AudioSource flip = Add<AudioSource>(game, "clip", Clip("card_flip", 0.3f), "playOnAwake", false);
            Sprite openFront = Art("card_front_open"), closeFront = Art("card_front_closed");
            var pictures = new List<Sprite>();
            for (int i = 0; i < 6; i++)
                pictures.Add(Art("card_picture_" + i));

            GameObject table = UI("table", game);
            for (int i = 0; i < 12; i++)
            {
                GameObject card = UI("card_" + i, table);
                // The column is i % 4 and the row i / 4: x runs -450, -150, 150, 450 and y 300, 0,
                // -300, so card 5 sits at (-150, 0).
                Place(card, -450f + 300f * (i % 4), 300f - 300f * (i / 4), 200f, 260f);
                Add<Image>(card, "sprite", closeFront);
                Add<BoxCollider2D>(card, "size", new Vector2(200f, 260f));
                Add<Image>(UI("Photo", card));
                var click = new UnityEvent();
                click.AddPersistentListener((UnityAction)flip.Play);
                Add<Card>(card, "RotationSpeed", 4f, "OpenFront", openFront, "CloseFront", closeFront, "ClickEffect", click);
            }

            GameObject fireworks = Obj("fireworks", game, false);
            Add<ParticleSystem>(fireworks);
            GameObject result = UI("level_result_panel", game, false);
            Add<Image>(result);
            LabelText("title", result, "All pairs found!");

            CardGameController controller = null;
            // menu is null when the menu lambdas are made; they capture the variable and only run
            // after menu is assigned below.
            InGameMenu menu = null;
            GameObject simple;
            GameObject panel = MenuPanel(game, () => menu.closePanel(), () => menu.moveToScene("RestartScene"),
                () => menu.showSimplePanel("MapScene"), out simple);
            menu = Add<InGameMenu>(panel, "child_panels", new List<GameObject> { simple });
            Press("ok_button", result, () => menu.moveToScene("MapScene"));
            controller = Add<CardGameController>(game, "CardSprites", pictures, "Fireworks", fireworks, "LevelResultPanel", result,
                "InGameMenuPanel", panel);
            // The menu button's listener passes true to showInGameMenu; it is added after the
            // controller exists because the method is bound directly.
            Press("menu_button", game, null).onClick.AddPersistentListener((UnityAction<bool>)controller.showInGameMenu, true);

            // true takes in inactive cards too, so a card that leaves the table keeps its slot and
            // shows as --.
            Card[] cards = table.GetComponentsInChildren<Card>(true);
            // A face-up card shows its picture's name with card_picture_ turned to p, so
            // card_picture_3 reads p3; a face-down card shows [].
            Show("table", () => string.Join(" ", cards.Select(c => !c.gameObject.activeSelf ? "--"
                : c.transform.Find("Photo").GetComponent<Image>().enabled ? c.transform.Find("Photo").GetComponent<Image>().sprite.name.Replace("card_picture_", "p") : "[]")));
            Show("result", () => result.activeSelf ? "all pairs matched" : null);
            Show("menu", () => panel.activeSelf ? "open" : "closed");
        }
    }
}
