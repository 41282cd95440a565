/*
 * Checks single game rules in small levels built by LevelScene.Start from Options that add walls,
 * place one enemy or the player, or widen the grid. Many tests reach private members through
 * Inspector: they set fields such as the current action, state flags or step progress so an actor
 * looks mid-turn, then call a private method by its name and compare the result, so those string
 * names must match the members. A few tests drive the level through buttons and RunUntilPaused
 * instead and read the replay afterwards.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The rules the level's jobs rest on, grouped: hex maths, paths and sight, combat numbers, interrupts, push and rotate geometry.</summary>
    public class LevelRuleTests : GameTest
    {
        static HexCoordinates H(int x, int z) { return new HexCoordinates(x, z); }

        // ---- hex distance and rounding ----

        [Theory]
        [InlineData(1, 1, 4, 4, 6)]
        public void HexDistanceCountsStepsOnTheGrid(int x0, int z0, int x1, int z1, int steps)
        {
            // Both argument orders must give the same count, so Distance has to be symmetric as
            // well as counting grid steps.
            Assert.Equal(steps, HexHelper.Distance(H(x0, z0), H(x1, z1)));
            Assert.Equal(steps, HexHelper.Distance(H(x1, z1), H(x0, z0)));
        }

        [Theory]
        [InlineData(0.48f, 0.0f, 1, 0)]
        [InlineData(0.43f, 0.70f, 0, 1)]
        public void PositionRoundsToTheHexHoldingIt(float x, float z, int hx, int hz)
        {
            // The first check rounds an off-centre world point into the hex holding it; the second
            // round-trips a hex's own centre, so the two conversions must invert each other at
            // centres.
            Assert.Equal(H(hx, hz), HexHelper.GetCoordsFromPosition(new Vector3(x, 0, z)));
            Assert.Equal(H(hx, hz), HexHelper.GetCoordsFromPosition(HexHelper.GetPositionFromCoords(H(hx, hz))));
        }

        // ---- path and line of sight ----

        [Fact]
        public void PathGoesAroundAWallAndSightStopsAtIt()
        {
            LevelScene.Options options = new LevelScene.Options().NoEnemies();
            options.Walls.AddRange(new[] { H(2, 0), H(2, 1) });
            LevelScene level = LevelScene.Start(options);

            // With walls on (2,0) and (2,1) the route must go around them; the expected 4 hexes
            // include both ends, so the route takes 3 steps.
            List<Hex> path = level.HexGrid.GetPath(H(1, 1), H(3, 1), false, true);
            Assert.Equal(H(1, 1), path[0].GetCoords());
            Assert.Equal(H(3, 1), path.Last().GetCoords());
            Assert.DoesNotContain(path, hex => options.Walls.Contains(hex.GetCoords()));
            Assert.Equal(4, path.Count);

            // (2,1) lies on the row between start and target, so its wall must block sight; (1,2)
            // has no wall in the way and is the control case.
            Assert.False(level.HexGrid.CellVisibleFromCell(H(1, 1), H(3, 1), false, false));
            Assert.True(level.HexGrid.CellVisibleFromCell(H(1, 1), H(1, 2), false, false));
        }

        [Fact]
        public void PathAvoidsTheWeightedHexes()
        {
            LevelScene level = LevelScene.Start(new LevelScene.Options().NoEnemies());
            Dictionary<HexCoordinates, float> weights = new Dictionary<HexCoordinates, float> { { H(2, 1), 10f } };

            // The extra weight of 10 on (2,1), passed as the last argument, must make a route
            // around that hex cheaper than one through it.
            List<Hex> path = level.HexGrid.GetPath(H(1, 1), H(3, 1), false, true, weights);

            Assert.Equal(H(3, 1), path.Last().GetCoords());
            Assert.DoesNotContain(path, hex => hex.GetCoords().Equals(H(2, 1)));
        }

        [Fact]
        public void PathTakesTheCheapestRouteStepByStep()
        {
            LevelScene level = LevelScene.Start(new LevelScene.Options().NoEnemies());
            // Hexes missing from this table add 0, as the cost sum below reads it.
            Dictionary<HexCoordinates, float> weights = new Dictionary<HexCoordinates, float>
            {
                { H(1, 0), 3 }, { H(1, 1), 2 }, { H(1, 4), 1 }, { H(2, 1), 3 }, { H(2, 2), 1 }, { H(2, 3), 2 }, { H(2, 4), 2 }, { H(2, 5), 2 },
                { H(3, 2), 1 }, { H(3, 5), 1 }, { H(3, 7), 1 }, { H(4, 5), 1 }, { H(4, 7), 3 }, { H(5, 3), 1 }, { H(6, 3), 1 }, { H(6, 5), 3 }, { H(7, 3), 2 },
            };

            List<Hex> path = level.HexGrid.GetPath(H(1, 1), H(5, 4), false, true, weights);

            // Consecutive hexes must be neighbours, so the path cannot skip over a hex and dodge
            // its cost.
            for (int i = 1; i < path.Count; i++)
                Assert.Equal(1, HexHelper.Distance(path[i - 1].GetCoords(), path[i].GetCoords()));
            // Only hexes entered count, so the start is skipped; each later hex adds its tile
            // cost, its nearby-actor cost and its table weight, the total the pathfinder must keep
            // lowest.
            float cost = path.Skip(1).Sum(hex => hex.GetPathfindCost() + hex.GetNearbyActorCost() + (weights.TryGetValue(hex.GetCoords(), out float w) ? w : 0f));
            // The cheapest route costs 8 (a first-found route through (5,3) costs 9).
            Assert.Equal(8f, cost, 3);
        }

        // ---- hit chance, damage and stun ----

        [Fact]
        public void DamageClampsAtZeroNeverHealsAndReadiesTheDeathOnlyThen()
        {
            LevelScene level = LevelScene.Start(new LevelScene.Options().NoEnemies().Enemy(2, 1));
            CompActor enemy = level.Enemy();

            // 2 damage leaving 1 health means the enemy starts at 3 in this level.
            enemy.ReceiveDamage(level.Player, 2, 0, 0f, null, Actor.SpecificActionType.Strike);
            Assert.Equal(1, enemy.GetHealth());
            // -3 leaves health at 1, and the private m_ReadyToDie flag, read by reflection, stays
            // false while the enemy lives.
            enemy.ReceiveDamage(level.Player, -3, 0, 0f, null, Actor.SpecificActionType.Strike);
            Assert.Equal(1, enemy.GetHealth());
            Assert.False(Inspector.Get<bool>(enemy, "m_ReadyToDie"));
            // 5 damage against 1 health would give -4; the expected 0 shows the clamp, and only
            // this lethal hit sets m_ReadyToDie.
            enemy.ReceiveDamage(level.Player, 5, -1, 0f, null, Actor.SpecificActionType.Strike);
            Assert.Equal(0, enemy.GetHealth());
            Assert.Equal(2, enemy.GetFocus());
            Assert.True(Inspector.Get<bool>(enemy, "m_ReadyToDie"));
        }

        [Fact]
        public void MissedShotDeviatesSidewaysAsWellAsUp()
        {
            LevelScene level = LevelScene.Start(new LevelScene.Options().NoEnemies().Enemy(5, 1));
            CompActor enemy = level.Enemy();
            // side is the horizontal direction across the shot line (the line crossed with up), so
            // its dot product with a miss offset measures sideways deviation only.
            Vector3 line = (enemy.transform.position - level.Player.transform.position).normalized;
            Vector3 side = Vector3.Cross(line, Vector3.up);

            float sideways = 0f;
            // Five fixed seeds make the random misses repeatable; absolute offsets are summed so
            // misses to the left and right do not cancel out.
            for (int seed = 0; seed < 5; seed++)
            {
                Random.InitState(seed);
                Vector3 miss = (Vector3)Inspector.Call(level.Player, "GetBulletMissPoint", enemy);
                sideways += Mathf.Abs(Vector3.Dot(miss - enemy.transform.position, side));
            }
            Assert.True(sideways > 0.1f, "sideways " + sideways);
        }

        [Theory]
        [InlineData(4, 1, false, "80%", "")]
        [InlineData(6, 1, false, "60%", "Game/mod_long_range")]
        [InlineData(8, 1, false, "50%", "Game/mod_long_range")]
        [InlineData(4, 1, true, "90%", "Game/mod_crouched")]
        public void HitChanceIsTheBasePlusTheModifiersThatHold(int x, int z, bool crouched, string shown, string lines)
        {
            // The grid size is 10 in every case, enough to place the enemy at x = 8.
            LevelScene level = LevelScene.Start(new LevelScene.Options { Size = 10 }.NoEnemies().Enemy(x, z));
            // Writing the whole flag field leaves Crouched as the only state set.
            if (crouched)
                Inspector.Set(level.Player, "m_StateFlags", (int)ActorState.Crouched);

            level.SelectEnemy(level.Enemy());
            // Hovering the shoot button only previews: the attack becomes the current action of
            // the player's timeline container, with the hit chance as its first execution text.
            LevelScene.PointerEnter(level.Button("shoot"));

            AttackAction preview = Assert.IsType<AttackAction>(level.ContainerOf(level.Player).m_Action);
            // From the cases: 80% at x = 4 drops to 60% and 50% at x = 6 and x = 8 with the
            // long-range line, and crouching at x = 4 raises it to 90%.
            Assert.Equal(shown, preview.m_ExecutionTexts[0]);
            // Under the base line, one tooltip line per modifier description that holds.
            string tooltip = ((ActionModContainer)Inspector.Call(level.Player, "GetActionModContainer", "shoot")).m_CombinedDescriptions;
            // An empty expected string means the tooltip holds only the base line.
            Assert.Equal(lines, string.Join("|", tooltip.Split('\n').Skip(1)));
        }

        // ---- animation data ----

        [Fact]
        public void CloseAttackAdditivesComeFromTheCloseClips()
        {
            AttackAnimData data = ScriptableObject.CreateInstance<AttackAnimData>();
            // The four clip names are written straight into private fields by reflection, so the
            // getters are tested with no authored asset.
            Inspector.Set(data, "m_AngleAddLeft", "left");
            Inspector.Set(data, "m_AngleAddRight", "right");
            Inspector.Set(data, "m_AngleAddLeftClose", "left_close");
            Inspector.Set(data, "m_AngleAddRightClose", "right_close");

            // false picks the plain fields and true the ones ending in Close, on both sides.
            Assert.Equal("left", data.GetAngleAddLeft(false));
            Assert.Equal("right", data.GetAngleAddRight(false));
            Assert.Equal("left_close", data.GetAngleAddLeft(true));
            Assert.Equal("right_close", data.GetAngleAddRight(true));
        }

        [Fact]
        public void StepStrikeFacingAnglesFindTheirClipSets()
        {
            ReactionAnimData reactions = ScriptableObject.CreateInstance<ReactionAnimData>();
            // Only the second set carries the 60-degree step-strike facing angle; the default set
            // must be left out of the list, and GetClipByAngle must return that very instance.
            ReactionClipSet turned = new ReactionClipSet { m_StepStrikeFacingAngle = 60f };
            reactions.m_ReactionClipSetList = new List<ReactionClipSet> { new ReactionClipSet(), turned };
            Assert.Equal(new[] { turned }, reactions.GetClipSetListByAngle(ReactionAnimData.AngleType.StepStrikeFacing, 60f));
            Assert.Same(turned, reactions.GetClipByAngle(reactions.m_ReactionClipSetList, ReactionAnimData.AngleType.StepStrikeFacing, 60f));

            AttackAnimData attacks = ScriptableObject.CreateInstance<AttackAnimData>();
            AttackAnimData.AttackClipSet step = new AttackAnimData.AttackClipSet { m_StepStrikeFacingAngle = 60f };
            List<AttackAnimData.AttackClipSet> sets = new List<AttackAnimData.AttackClipSet> { new AttackAnimData.AttackClipSet(), step };
            // The attack data keeps the same rule for its own clip sets.
            Assert.Equal(new[] { step }, attacks.GetAllClipSetsByAngle(sets, AttackAnimData.AngleType.StepStrikeFacing, 60f));
        }

        // ---- push geometry ----

        [Fact]
        public void PushPointsRunStraightAwayAndStopAtAWall()
        {
            LevelScene.Options options = new LevelScene.Options().NoEnemies().Enemy(2, 1);
            options.Walls.Add(H(5, 1));
            LevelScene level = LevelScene.Start(options);
            CompActor enemy = level.Enemy();

            // With the player at its default (1,1) and the enemy at (2,1), a push of up to 5 runs
            // along the row away from the player.
            List<HexCoordinates> points = (List<HexCoordinates>)Inspector.Call(level.Player, "GetPushPointsForTarget", enemy, 5);

            // Only (3,1) and (4,1) come back: the wall at (5,1) ends the run, is itself excluded,
            // and cuts the 5 asked for down to 2; the order must match too.
            Assert.Equal(new[] { H(3, 1), H(4, 1) }, points);
        }
    
        [Fact]
        public void RotationPointsCircleTheAttackerAndStopAtAWall()
        {
            LevelScene.Options options = new LevelScene.Options().NoEnemies().Enemy(3, 2);
            // Moving the player to (2,2) puts the enemy at (3,2) beside it and the wall at (1,3)
            // near it.
            options.PlayerStart = H(2, 2);
            options.Walls.Add(H(1, 3));
            LevelScene level = LevelScene.Start(options);

            List<HexCoordinates> points = (List<HexCoordinates>)Inspector.Call(level.Player, "GetRotationPointsForTarget", level.Enemy(), 4);

            // Every point is a neighbour of the attacker, none is the wall or the target's own hex.
            Assert.NotEmpty(points);
            Assert.All(points, p => Assert.Equal(1, HexHelper.Distance(p, H(2, 2))));
            Assert.DoesNotContain(H(1, 3), points);
            Assert.DoesNotContain(H(3, 2), points);
            Assert.Equal(points.Count, points.Distinct().Count());
            // At most 4 + 2 = 6 points, the number of hexes around one hex; the Distinct check
            // before it forbids any point listed twice.
            Assert.True(points.Count <= 4 + 2);
        }

        // ---- interrupt rules ----

        [Theory]
        [InlineData(ActionType.Wait, Actor.SpecificActionType.Crouch, false, Actor.SpecificActionType.Shoot, false)]
        [InlineData(ActionType.Wait, Actor.SpecificActionType.Crouch, false, Actor.SpecificActionType.Strike, true)]
        [InlineData(ActionType.Wait, Actor.SpecificActionType.Stun, false, Actor.SpecificActionType.Shoot, false)]
        [InlineData(ActionType.Wait, Actor.SpecificActionType.Stun, false, Actor.SpecificActionType.Strike, true)]
        [InlineData(ActionType.Move, Actor.SpecificActionType.Move, false, Actor.SpecificActionType.Shoot, true)]
        [InlineData(ActionType.Attack, Actor.SpecificActionType.Strike, false, Actor.SpecificActionType.Strike, true)]
        [InlineData(ActionType.Attack, Actor.SpecificActionType.Strike, true, Actor.SpecificActionType.Strike, false)]
        [InlineData(ActionType.Attack, Actor.SpecificActionType.Strike, false, Actor.SpecificActionType.Shoot, true)]
        [InlineData(ActionType.Attack, Actor.SpecificActionType.Strike, true, Actor.SpecificActionType.Shoot, false)]
        [InlineData(ActionType.Attack, Actor.SpecificActionType.Strike, false, Actor.SpecificActionType.Move, true)]
        [InlineData(ActionType.Attack, Actor.SpecificActionType.Shoot, true, Actor.SpecificActionType.Strike, true)]
        [InlineData(ActionType.Attack, Actor.SpecificActionType.Shoot, false, Actor.SpecificActionType.Shoot, false)]
        public void InterruptRules(ActionType type, Actor.SpecificActionType current, bool executed, Actor.SpecificActionType incoming, bool interrupts)
        {
            LevelScene level = LevelScene.Start(new LevelScene.Options().NoEnemies().Enemy(4, 4));
            CompActor enemy = level.Enemy();
            Action action = type == ActionType.Attack ? new AttackAction() : type == ActionType.Move ? (Action)new MoveAction() : new WaitAction();
            // m_HasExecuted marks whether the action has already fired, the flag several cases
            // turn on.
            action.m_HasExecuted = executed;
            // The action, its definition and the cached specific type are all set so that the
            // enemy looks mid-action in one agreed state.
            Inspector.Set(enemy, "m_CurrentAction", action);
            Inspector.Set(enemy, "m_CurrentActionDefinition", new ActionDefinition { m_ActionType = type, m_SpecificActionType = current });
            Inspector.Set(enemy, "m_CurrentSpecificActionType", current);

            // The cases read: a crouch or stun wait yields to a strike but not a shot; a move
            // yields to a shot; a strike yields to a strike, shot or move only before it executes;
            // a shot yields to a strike after it executes, but not to another shot before.
            Assert.Equal(interrupts, (bool)Inspector.Call(enemy, "CanInterrupt", incoming));
        }
    
        [Theory]
        [InlineData(new float[0], 0.5f)]
        [InlineData(new float[] { 0.5f, 1.8f }, 0.3f)]
        public void AnAttackSortsOnTheTimelineByItsTimeRemaining(float[] points, float sorting)
        {
            LevelScene level = LevelScene.Start(new LevelScene.Options().NoEnemies().Enemy(4, 4));
            CompActor enemy = level.Enemy();
            // Duration 2 with progress 1.5 leaves 0.5, which is the sorting value when there are
            // no execution points.
            Inspector.Set(enemy, "m_CurrentAction", new AttackAction { m_Duration = 2f, m_Progress = 1.5f, m_ExecutionPoints = points });
            Inspector.Set(enemy, "m_CurrentActionDefinition", new ActionDefinition { m_ActionType = ActionType.Attack, m_Duration = 2f, m_ExecutionPoints = points });
            // With points {0.5, 1.8} the expected 0.3 is 1.8 − 1.5, the time to the next point
            // still ahead, even though the execution index is 0 and the point at 0.5 is already
            // past.
            Inspector.Set(enemy, "m_CurrentExecutionIndex", 0);

            Assert.Equal(sorting, enemy.GetTimelineSorting(), 4);
        }
    
        [Theory]
        [InlineData(0.5f, 0.5f)]
        [InlineData(0.3f, 0.9f)]
        public void OfTwoActorsStepping_ExactlyOneYieldsTheHex(float player_t, float enemy_t)
        {
            LevelScene level = LevelScene.Start(new LevelScene.Options().NoEnemies().Enemy(3, 1));
            CompActor enemy = level.Enemy();
            Inspector.Set(level.Player, "m_PathStepT", player_t);
            Inspector.Set(enemy, "m_PathStepT", enemy_t);

            // Each call asks whether the calling actor yields to the other; with equal values
            // (0.5, 0.5) a tie-break must still make exactly one of them yield.
            bool player_yields = (bool)Inspector.Call(level.Player, "CompareActorPathStepT", enemy);
            bool enemy_yields = (bool)Inspector.Call(enemy, "CompareActorPathStepT", level.Player);

            Assert.NotEqual(player_yields, enemy_yields);
            // The actor further along its step keeps it.
            if (player_t != enemy_t)
                Assert.Equal(enemy_t > player_t, player_yields);
        }
    
        [Theory]
        [InlineData(1)]
        [InlineData(3)]
        public void LinearMoveHasOneStartAndOneEndPerDirection(int range)
        {
            LevelScene level = LevelScene.Start(new LevelScene.Options().NoEnemies());

            // From (3,3) one start and one end come back for each of the 6 directions, each pair
            // range − 1 hexes apart: range 1 gives an end equal to its start, range 3 an end 2
            // hexes past it.
            level.Grid.GetVectorSetForLinearMove(H(3, 3), range, out List<Vector3> starts, out List<Vector3> ends);

            Assert.Equal(6, starts.Count);
            Assert.Equal(6, ends.Count);
            for (int i = 0; i < 6; i++)
                Assert.Equal(range - 1, HexHelper.Distance(HexHelper.GetCoordsFromPosition(starts[i]), HexHelper.GetCoordsFromPosition(ends[i])));

            // The selection offers the same lines: range hexes each way, the first included.
            level.Grid.SetMoveSelection(H(3, 3), range, MovePattern.Linear);
            // 6 × range selectable hexes, that is 6 for range 1 and 18 for range 3, counted over
            // every HexObject in the scene.
            Assert.Equal(6 * range, Object.FindObjectsOfType<HexObject>().Count(h => h.GetSelectableForMove()));
        }
    
        [Theory]
        [InlineData(3, false)]
        [InlineData(2, true)]
        public void AShotBleedsWhereTheBulletEnds_TheChestOrOnAKillTheHead(int health, bool kill)
        {
            LevelScene level = LevelScene.Start(new LevelScene.Options().NoEnemies().Enemy(4, 1));
            CompActor enemy = level.Enemy();
            // A hit takes 2 health, so 3 leaves the enemy alive at 1 and 2 kills it.
            Inspector.Set(enemy, "m_Health", health);
            // After a run of misses the mercy nudge makes this shot certain to hit.
            Inspector.Set(level.Player, "m_PercentNudge", 1f);
            // Head and chest heights are read before the shot is fired.
            Vector3 head = enemy.GetHeadTransform().position;
            Vector3 chest = enemy.GetChestTransform().position;

            level.SelectEnemy(enemy);
            level.UseButton("shoot");
            Assert.True(level.RunUntilPaused());

            Assert.Equal(kill, enemy.IsDead());
            List<ReplayTimelineParticle> blood = new List<ReplayTimelineParticle>();
            // Blood markers are gathered from the replay's private per-actor marker lists, keeping
            // only blood splatter recorded for this enemy; exactly one must exist, and only its
            // height is compared, to 3 digits.
            foreach (object container in Inspector.Get<System.Collections.IList>(level.Replay, "m_ActorMarkerContainerList"))
                foreach (object marker in Inspector.Get<System.Collections.IList>(container, "m_ReplayMarkers"))
                    if (marker is ReplayTimelineParticle particle && particle.m_ActorName == enemy.GetName() && particle.m_ParticleType == TimelineParticle.ParticleType.BloodSplatter)
                        blood.Add(particle);
            Assert.Equal((kill ? head : chest).y, Assert.Single(blood).m_Position.y, 3);
        }
    
        [Theory]
        [InlineData(false, true)]
        [InlineData(true, false)]
        public void AGunThrowInterruptedBeforeItLeavesTheHandDropsTheGun(bool thrown, bool dropped)
        {
            LevelScene level = LevelScene.Start(new LevelScene.Options().NoEnemies().Enemy(4, 4, "gunman"));
            CompActor enemy = level.Enemy();
            // m_HasExecuted tells whether the throw point at 0.5 of the 1-second action has
            // passed, so false means the gun has not yet left the hand.
            Inspector.Set(enemy, "m_CurrentAction", new AttackAction { m_Duration = 1f, m_ExecutionPoints = new[] { 0.5f }, m_HasExecuted = thrown });
            Inspector.Set(enemy, "m_CurrentActionDefinition", new ActionDefinition { m_ActionType = ActionType.Attack, m_SpecificActionType = Actor.SpecificActionType.ThrowGun, m_Tags = "" });
            Inspector.Set(enemy, "m_CurrentSpecificActionType", Actor.SpecificActionType.ThrowGun);

            // Interrupting before release must leave the gunman unarmed with a pickup on its own
            // hex; after release neither may happen.
            enemy.ExecuteInterrupt();

            Assert.Equal(dropped, !enemy.HasWeapon());
            Assert.Equal(dropped, level.Level.GetWeaponSpawn(enemy.GetLocation()) != null);
        }
    }
}
