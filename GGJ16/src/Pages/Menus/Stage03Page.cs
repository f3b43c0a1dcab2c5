/*
 * Stage page for the third stage. It loads Stage03.aether into a StageContext whose CPU has 16
 * slots, and leaves input, drawing and buttons to StagePageBase.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using tainicom.Aether.Elementary.Cameras;
using tainicom.Aether.Engine;
using tainicom.Aether.MonoGame;
using tainicom.PageManager;
using tainicom.PageManager.Enums;

namespace GGJ16.Pages.Menus
{
    class Stage03Page : StagePageBase
    {
        public Stage03Page(PageManager pageManager, int stageNumber = 3)
            : base(pageManager)
        {
            IsTransitionLocked = true;
            string stageName = @"Stages\Stage03.aether";
            _stageContext = new StageContext(pageManager.Game, stageNumber, stageName, 16);
        }

     
    }
}
