/*
 * Sets a component's update order, and its draw order when it is drawable, from two enums before
 * adding it to the game's component collection. Game components sit at 0 and the two debug tiers
 * at the top of the int range, so in the framework's ascending ordering they update and draw after
 * game components that use these values.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace WELBEDOR
{
    internal static class ComponentHelper
    {
        /// <summary>GameComponentの更新順序</summary>
        public enum UpdateOrder
        {
            /// <summary>ゲーム用コンポーネント</summary>
            Game = 0,

            /// <summary>デバック用コンポーネント</summary>
            Debug = int.MaxValue - 1,

            /// <summary>システム用コンポーネント</summary>
            DebugUI = int.MaxValue
        };
      
        /// <summary>DrawableGameComponentの描画順序</summary>
        public enum DrawOrder
        {
            /// <summary>ゲーム用コンポーネント</summary>
            Game = 0,

            /// <summary>デバック用コンポーネント</summary>
            Debug = int.MaxValue - 1,

            /// <summary>システム用コンポーネント</summary>
            DebugUI = int.MaxValue
        };

        /// <summary>
        /// GameComponentの登録
        /// </summary>
        /// <param name="game">ゲーム</param>
        /// <param name="component">登録する GameComponent</param>
        /// <param name="updateOrder">コンポーネントの更新順</param>
        /// <param name="drawOrder">DrawableGameComponentの場合は描画順</param>
        public static void Add(Game game, GameComponent component, UpdateOrder updateOrder, DrawOrder? drawOrder = null)
        {
            // コンポーネントの更新順を設定
            component.UpdateOrder = (int)updateOrder;
           
            // DrawableGameComponentの場合は描画順を設定
            DrawableGameComponent drawableComponent = component as DrawableGameComponent;
            // Only drawable components take a draw order, so for a plain GameComponent the
            // drawOrder argument is ignored and may stay null.
            if (drawableComponent != null)
            {
                // For a drawable component, drawOrder must have a value: Value on a null nullable
                // throws InvalidOperationException, and the component is then never added.
                drawableComponent.DrawOrder = (int)drawOrder.Value;
            }
            // コンポーネントリストに追加
            game.Components.Add(component);
        }

        /// <summary>
        /// GameComponentの登録解除
        /// </summary>
        /// <param name="game">ゲーム</param>
        /// <param name="component">登録解除する GameComponent</param>
        public static void Remove(Game game, GameComponent component)
        {
            // The update and draw orders set by Add stay on the component after it is removed.
            game.Components.Remove(component);
        }
    }

}
