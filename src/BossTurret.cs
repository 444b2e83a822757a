using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Quarriers
{
    /// <summary>
    /// The boss a Red monster grows into when the configuration's boss kind is Turret. It walks
    /// like a GreenMonster and fires a FireBall at a player it sees (GameplayScreen.HandleEnemyFound).
    /// Its frames are the blocks of BossTurretState.
    /// </summary>
    public class BossTurret : GreenMonster
    {
        public BossTurret(Game game, GameplayScreen gamePlayScreen, Texture2D texture, Vector2 pos,
            Texture2D energyTexture, Point point)
            : base(game, gamePlayScreen, texture, pos, energyTexture, point, BossKind.Turret)
        {
            // Three hits by a falling block: the Normal, Worse and Worst frames, then Dead.
            HP = 3.0f;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            // Once the grow, damaged or attack frame has been shown and the turret is back to
            // Normal, it loops the six frames of its HP: 3 Normal, 2 Worse, 1 Worst.
            if (animationEnd && StayTimer <= TimeSpan.Zero && GetState() == CreatureState.Normal)
            {
                PlayFromFrameIndex((3 - (int)HP) * (int)BossTurretState.Worse, 6, true);
            }
        }

        /// <summary>
        /// Fires a FireBall at the player it saw and shows the attack frame. While in Attack it is
        /// not asked again, so it fires once per attack (1.5 s, one turret frame).
        /// </summary>
        public void Shoot()
        {
            SetState(CreatureState.Attack);
            AttackTimer = TimeSpan.FromSeconds(1.5);
            PlayFromFrameIndex((int)BossTurretState.Attack, 1, false);
            gamePlayScreen.Shoot(this, null);
        }
    }
}
