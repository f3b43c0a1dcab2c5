/*
 * Holds one Aether stage. The stage is a Table engine built on its own ContentManager and graphics
 * context. It is loaded in steps by repeated LoadStage calls and exposes the stage's map camera.
 * Callers poll LoadStage until it returns true, and only then use Engine and Camera. SetCamera
 * pushes that camera's matrices into the engine's default walker before rendering.
 */
using GGJ16Lib.Components;
using GGJ16Lib.Components.Map;
using GGJ16Lib.Components.Stage;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.IO;
using tainicom.Aether.Elementary.Cameras;
using tainicom.Aether.Elementary.Photons;
using tainicom.Aether.Engine;
using tainicom.Aether.MonoGame;
using TableEngine;

namespace GGJ16.Pages.Menus
{
    internal class MapContext
    {
        string _stageFilename;
        ContentManager _content;
        AetherContextMG _context;
        protected Table table;
        protected Stream stream;
        private bool isTableLoaded = false;

        public AetherEngine Engine { get { return table; } }
        public ICamera Camera
        {
            get
            {
                // The camera is looked up by name on every access. The as cast yields null when
                // the entry is not an ICamera.
                return table["MapCamera1"] as ICamera;
            }
        }
        public MapContext(Game game, string stageFilename)
        {
            _stageFilename = stageFilename;
            _content = new ContentManager(game.Services, "Content");
            _context = new AetherContextMG(game.GraphicsDevice, _content);
        }
        /// <summary>
        /// Does one step per call and returns false until the last step. The first call creates the
        /// Table, the second opens the stage file, and the third loads the stage, closes the stream
        /// and activates the camera. Every later call returns true without doing anything.
        /// </summary>
        internal bool LoadStage()
        {
            if (table == null)
            {
                table = new Table(_context);
                return false;
            }

            if (stream == null)
            {
                stream = TitleContainer.OpenStream(_stageFilename);
                if (stream == null)
                {
                    throw new Exception("Stage not found");
                }
                return false;
            }

            if (!isTableLoaded)
            {

                table.LoadAetherStage(stream);
                stream.Close();
                Camera.SetAsCurrent();
                isTableLoaded = true;
            }

            return true;
        }
        internal void SetCamera()
        {
            Camera.SetAsCurrent();
            // The walker's Projection and View are taken from the map camera, so rendering uses
            // that camera's matrices.
            var defaultWalker = Engine.PhotonsMgr.DefaultWalker as IShaderMatrices;
            defaultWalker.Projection = Camera.Projection;
            defaultWalker.View = Camera.View;
        }
    }
}
