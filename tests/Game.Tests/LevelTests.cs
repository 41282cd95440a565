/*
 * Drives whole turns through the inputs a player uses: hovering a hex or entering an action button
 * puts a preview action into the player's timeline container, a click confirms it and starts the
 * timeline, and RunUntilPaused steps the level until the timeline stops again. Assertions then
 * read positions, health, ammunition, raised events and, through Inspector, private fields. Within
 * a test each action is run to its pause before the next button is used, as the self-action test
 * does for each button.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Playables;
using Xunit;

namespace Game.Tests
{
    public class LevelTests : GameTest
    {
        [Fact]
        public void StartLevelPlacesPlayerSpawnsEnemiesReadiesTimelineAndShowsMoveRange()
        {
            LevelScene level = LevelScene.Start();

            // The player's default spawn is (1,1), and its world x must match that hex's centre to
            // 3 digits.
            Assert.Equal(new HexCoordinates(1, 1), level.Player.GetLocation());
            Assert.Equal(HexHelper.GetPositionFromCoords(new HexCoordinates(1, 1)).x, level.Player.transform.position.x, 3);
            CompActor enemy = Assert.Single(level.Enemies);
            Assert.Equal(new HexCoordinates(4, 4), enemy.GetLocation());
            Assert.NotNull(level.ContainerOf(level.Player));
            Assert.NotNull(level.ContainerOf(enemy));
            // Nothing plays until the player confirms a plan.
            Assert.False(level.Timeline.GetIsPlaying());
            // The move range (3) is selectable around the player, and not beyond it.
            Assert.True(level.HexGrid.GetHexObject(new HexCoordinates(3, 1)).GetSelectableForMove());
            Assert.False(level.HexGrid.GetHexObject(new HexCoordinates(7, 7)).GetSelectableForMove());
        }
    
        [Fact]
        public void PlanAndConfirmMoveWalksThePathHexByHexThenPauses()
        {
            LevelScene level = LevelScene.Start(new LevelScene.Options().NoEnemies());
            List<HexCoordinates> steps = new List<HexCoordinates>();
            // Each location change is recorded; Distinct below collapses repeated reports of one
            // hex, leaving the hexes entered in order.
            level.Player.locationChangedEvent += () => steps.Add(level.Player.GetLocation());

            // Hovering only previews: the container's action becomes a MoveAction to (3,1) while
            // the timeline stays stopped.
            level.HoverHex(3, 1);
            MoveAction preview = Assert.IsType<MoveAction>(level.ContainerOf(level.Player).m_Action);
            Assert.Equal(new HexCoordinates(3, 1), preview.m_Destination);
            Assert.False(level.Timeline.GetIsPlaying());

            // The click confirms the previewed move and starts the timeline at once.
            LevelScene.Click(1);
            Assert.True(level.Timeline.GetIsPlaying());
            Assert.True(level.RunUntilPaused());

            Assert.Equal(new HexCoordinates(3, 1), level.Player.GetLocation());
            Assert.Equal(new[] { new HexCoordinates(2, 1), new HexCoordinates(3, 1) }, steps.Distinct());

            // Each clip change destroys the clip it replaced, so after the walk the graph holds only the
            // main mixer, the clip fading out and the current one.
            object actor_playable = Inspector.Get<object>(level.Player, "m_ActorPlayable");
            Assert.Equal(3, Inspector.Get<PlayableGraph>(actor_playable, "m_PlayableGraph").GetPlayableCount());
        }
    
        [Fact]
        public void AttackThroughActionButtonHitsAndDamagesTheEnemy()
        {
            LevelScene level = LevelScene.Start(new LevelScene.Options().NoEnemies().Enemy(2, 1));
            CompActor enemy = level.Enemy();
            // Health is taken before the strike, which must remove exactly 1.
            int health = enemy.GetHealth();

            level.SelectEnemy(enemy);
            ActionButton strike = level.Button("strike");
            Assert.NotNull(strike);
            LevelScene.PointerEnter(strike);
            // The preview names its target by the enemy's name, not by reference.
            AttackAction preview = Assert.IsType<AttackAction>(level.ContainerOf(level.Player).m_Action);
            Assert.Equal(enemy.GetName(), preview.m_Target);

            LevelScene.PointerClick(strike);
            Assert.True(level.Timeline.GetIsPlaying());
            Assert.True(level.RunUntilPaused());

            Assert.Equal(health - 1, enemy.GetHealth());
        }
    
        [Fact]
        public void ShootThroughActionButtonSpendsAmmoAndHitsOrMissesByTheRoll()
        {
            LevelScene level = LevelScene.Start(new LevelScene.Options().NoEnemies().Enemy(4, 1));
            CompActor enemy = level.Enemy();
            int health = enemy.GetHealth();
            int ammo = level.Player.GetWeapon().m_Ammunition;

            level.SelectEnemy(enemy);
            level.UseButton("shoot");
            Assert.True(level.RunUntilPaused());

            Assert.Equal(ammo - 1, level.Player.GetWeapon().m_Ammunition);
            // The roll is not seeded, so either outcome is accepted: a hit takes 2 health and
            // clears m_PercentNudge to 0, a miss leaves it at 0.05.
            float nudge = Inspector.Get<float>(level.Player, "m_PercentNudge");
            if (enemy.GetHealth() < health)
            {
                Assert.Equal(health - 2, enemy.GetHealth());
                Assert.Equal(0f, nudge);
            }
            else
            {
                Assert.Equal(0.05f, nudge, 4);
            }
        }
    
        [Fact]
        public void SelfActionsThroughTheStaticButtons()
        {
            LevelScene level = LevelScene.Start(new LevelScene.Options().NoEnemies());
            PlayerActor player = level.Player;
            // Worn down from an earlier fight: the wait that follows refreshes the buttons.
            Inspector.Set(player, "m_Focus", 2);
            Inspector.Set(player, "m_Health", 3);
            Inspector.Set(player, "m_HealthResource", 1);
            player.GetWeapon().m_Ammunition = 2;

            // From focus 2, health 3, one health resource and 2 rounds, the later checks show each
            // gain: refocus to 4, bandage to 5 using up the only health resource, reload to 6
            // rounds with 1 clip left.
            level.UseButton("wait");
            Assert.True(level.RunUntilPaused());
            // The wait lasts 1 second of timeline time, allowing up to two fixed steps of
            // overshoot before the pause is seen.
            Assert.InRange(level.Timeline.GetTime(), 1.0, 1.0 + 2 * Time.fixedDeltaTime);

            level.UseButton("refocus");
            Assert.True(level.RunUntilPaused());
            Assert.Equal(4, player.GetFocus());

            level.UseButton("bandage");
            Assert.True(level.RunUntilPaused());
            Assert.Equal(5, player.GetHealth());
            Assert.Equal(0, player.GetHealthResource());

            level.UseButton("reload");
            Assert.True(level.RunUntilPaused());
            Assert.Equal(6, player.GetWeapon().m_Ammunition);
            Assert.Equal(1, player.GetWeapon().m_Clips);

            level.UseButton("crouch");
            Assert.True(level.RunUntilPaused());
            Assert.True(player.HasAnyState((int)ActorState.Crouched));

            level.UseButton("stand");
            Assert.True(level.RunUntilPaused());
            Assert.False(player.HasAnyState((int)ActorState.Crouched));
        }
    
        [Fact]
        public void ExecutionFiresThePointOnceInterruptsTheEnemysStrikeAndStunsIt()
        {
            LevelScene level = LevelScene.Start(new LevelScene.Options().NoEnemies().Enemy(2, 1));
            CompActor enemy = level.Enemy();
            List<string> executed = new List<string>();
            level.Timeline.m_OnActionExecuted += (actor, type, action) => executed.Add(actor.GetName() + " " + type);

            level.SelectEnemy(enemy);
            level.UseButton("strike");
            // The enemy, alerted, answers with its own strike, which lands later than the player's.
            Assert.True(LevelScene.RunUntil(() => level.ContainerOf(enemy).m_Action is AttackAction));
            Assert.True(level.RunUntilPaused());

            // Only the player's strike fired; the enemy's strike was interrupted before its
            // execution point and replaced by a 0.5-second hidden stun.
            Assert.Equal(new[] { "player Strike" }, executed);
            Action stun = level.ContainerOf(enemy).m_Action;
            Assert.Equal("Hidden_stun", stun.m_Name);
            Assert.Equal(0.5f, stun.m_Duration);
            // The enemy falls from 3 to 2 health and the player keeps 5.
            Assert.Equal(2, enemy.GetHealth());
            Assert.Equal(5, level.Player.GetHealth());

            // While stunned, the enemy's marker hides its rank pips, and keeps them hidden frame after frame.
            ActorInterfaceTarget marker = Inspector.Get<ActorInterfaceTarget>(enemy, "m_InterfaceTarget");
            // The condition never holds, so RunUntil runs its whole limit of 2 before the pips are
            // checked again.
            LevelScene.RunUntil(() => false, 2);
            Assert.NotEmpty(marker.m_RankImages);
            Assert.All(marker.m_RankImages, rank_image => Assert.False(rank_image.enabled));
        }

        [Fact]
        public void KillingBlowCountsTheDeathOnceAndDropsTheWeapon()
        {
            LevelScene level = LevelScene.Start(new LevelScene.Options().NoEnemies().Enemy(2, 1, "gunman"));
            CompActor enemy = level.Enemy();
            // At 1 health the single 1-damage strike kills.
            Inspector.Set(enemy, "m_Health", 1);
            int deaths = 0;
            level.Timeline.m_OnActorDeath += (actor, weapon) => deaths++;

            level.SelectEnemy(enemy);
            level.UseButton("strike");
            Assert.True(level.RunUntilPaused());
            // Running 60 more after the pause gives a second death report the chance to happen,
            // which the count of 1 rules out.
            LevelScene.RunUntil(() => false, 60);

            Assert.Equal(0, enemy.GetHealth());
            Assert.True(enemy.IsDead());
            Assert.Equal(1, deaths);
            Assert.False(enemy.HasWeapon());
            WeaponPickup dropped = level.Level.GetWeaponSpawn(enemy.GetLocation());
            Assert.NotNull(dropped);
            // The dropped pickup sits on the dead enemy's hex and carries the gunman's pistol.
            Assert.Equal("pistol", dropped.GetWeapon().m_WeaponData);

            // Its pickup button floats over it, higher when given a vertical offset.
            FloatingActionButton button = Inspector.Get<FloatingActionButton>(dropped, "m_Button");
            float level_with = button.GetComponent<RectTransform>().anchoredPosition.y;
            button.SetVerticalOffset(Vector3.up);
            // The anchored height is read again only after UpdatePosition, and must be above the
            // height without an offset.
            button.UpdatePosition();
            Assert.True(button.GetComponent<RectTransform>().anchoredPosition.y > level_with);
        }
    }
}
