/*
 * Defines a red variant of GreenMonster that keeps all of its behaviour and changes only the
 * movement speed, the animation key and the monster kind.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Quarriers
{
    /// <summary>
    /// 赤のモンスター
    /// </summary>
    public class RedMonster : GreenMonster
    {
        public RedMonster(Game game, GameplayScreen gamePlayScreen,
                            Texture2D texture, Vector2 pos, Texture2D energyTexture,
                            Point point, BossKind bossKind)
            : base(game, gamePlayScreen, texture, pos, energyTexture, point, bossKind) {
            // Assigned after the base constructor has run, so these values replace the ones
            // GreenMonster's constructor set; the speed is 1.5 on each axis.
            RunSpeedVector = new Vector2(1.5f, 1.5f);
            AnimationKey = "RedMonsterAnimation";
            kind = MonsterKind.Red;
        }
        #region methods
        public override void Update(GameTime gameTime) {
            if (!gamePlayScreen.IsActive) {
                base.Update(gameTime);
                return;
            }
            base.Update(gameTime);
        }
        #endregion
    }
}
