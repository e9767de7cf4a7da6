using System.Linq;
using game;
using UnityEngine;
using Xunit;
using static Example.Scenes;

namespace Tests
{
    // Level_3: the simple enemies on their roads round the castle (skeletons west by the tree, the witch south-west by night,
    // boars to the field east, the goblin woodcutter to the sawmill south-east, mushrooms north-west, goblins north-east by
    // their base, the succubus far north-west, scorpions over the bridge far north-east), the hero, the dog from its kennel,
    // the unicorn and its food.
    public class EnemiesTests
    {
        static CLevelController Level { get { return CLevelController.Instance; } }
        static CUniversalObject Uni(string name) { return Level.getUniObject(name); }
        static int Stock(Sprite s) { return Level.resource[s]; }
        static CWorker Unit(E_PEOPLE_TYPE type) { return CUnitController.Instance.getWorkerByType(type); }
        static CWorker Worker(CUniversalObject target) { return CUnitController.Instance.getWorkers().FirstOrDefault(w => w.getTarget() == target); }
        static EnemyBase Base(string path) { return CEnemyController.Instance.enemies_base.First(b => b.path_name == path); }
        static T Enemy<T>() where T : CEnemy { return CEnemyController.Instance.getAllEnemies(true).OfType<T>().First(); }
        static bool Shown(CEnemy e) { return e.isVisible() && e.isAlive(); }

        static Play StartLevel(string scene = "Level_3")
        {
            var play = new Play(scene);
            play.Run(0.5f);
            return play;
        }

        static CWorker Send(Play play, CUniversalObject target)
        {
            Play.Click(target);
            CWorker worker = null;
            play.Until(() => (worker = Worker(target)) != null);
            return worker;
        }

        static void Kill(Play play, CEnemy enemy)
        {
            play.Until(() => Shown(enemy));
            Play.Click(enemy);
            play.Until(() => !enemy.isAlive());
        }

        [Fact]
        public void EnemiesComeOnTheirTimerWalkTheirPathAndComeBackAfterDeathTillTheObjectiveIsMet()
        {
            using (var play = StartLevel())
            {
                EnemySkeleton skeleton = Enemy<EnemySkeleton>();
                Assert.False(Base("scorpion_path").Enable);
                Send(play, Uni("bridge"));
                play.Run(2f);
                Assert.False(skeleton.isVisible());
                play.Until(() => skeleton.isVisible());
                Assert.Equal(new Vector2(-12f, -3f), (Vector2)skeleton.transform.position);
                float west = -12f;
                play.Until(() => skeleton.transform.position.x > -4.1f);
                play.Until(() => (west = Mathf.Min(west, skeleton.transform.position.x)) < -6f);

                Kill(play, skeleton);
                Assert.Equal(1, Stock(Art("skeleton")));
                play.Until(() => !skeleton.isVisible());
                Assert.Equal(0, Base("skeleton_path").currentCount);
                play.Run(4f);
                Assert.False(skeleton.isVisible());
                play.Until(() => skeleton.isVisible(), 2f);

                Kill(play, skeleton);
                Assert.True(Level.objectivesController.isObjectiveComplete(Art("skeleton")));
                play.Run(10f, 0.05f);
                Assert.False(skeleton.isVisible());
                Assert.False(Base("skeleton_path").Enable);

                EnemyWitch witch = Enemy<EnemyWitch>();
                Assert.False(witch.isVisible());
                play.Until(() => !CLevelTiming.Instance.DayOrNight, 40f);
                play.Until(() => Shown(witch), 3f);

                Assert.True(Base("scorpion_path").Enable);
                Assert.True(Enemy<EnemyScorpion>().isVisible());
                Play.Clean();
            }
        }
    }
}
