/*
 * Exercises the teaching screen's view model against gripper 12 on the gripper line: jogging with
 * the plus and minus buttons, stepping speed and force, and cancelling. The jog test polls
 * positions through ControllerTests.WaitFor and checks that releasing a button stops the fingers.
 */
using System.Threading;
using Microsoft.Practices.Prism.Events;
using solvivio.gripper.controllers;
using solvivio.gripper.infrastructure.Event;
using solvivio.gripper.module.teaching.ViewModels;
using Xunit;

namespace solvivio.gripper.tests
{
    public class TeachingTests
    {
        readonly SolvivioGripperController controller = Program.Get<SolvivioGripperController>();
        readonly TeachingViewModel teaching = Program.Get<TeachingViewModel>();

        [Fact]
        public void HoldingPlusJogsTheGripperUntilReleased()
        {
            controller.Connect(Program.GripperPort);
            controller.ActivateAndWait(12);
            teaching.GripperId = 12;
            teaching.Speed = 255;
            // Opening fully at speed 255 gives the jog a known start at 0.
            teaching.MouseDownPositionMinus.Execute(null);
            ControllerTests.WaitFor(controller, 12, x => x.Position == 0);
            teaching.MouseUpPositionMinus.Execute(null);

            // At speed 0 the gripper program moves 1 + 0 / 16 = 1 per 10 ms tick, so 300 ms of
            // holding gives about 30, well short of the object at 180.
            teaching.Speed = 0;
            teaching.MouseDownPositionPlus.Execute(null);
            Thread.Sleep(300);
            Assert.True(controller.GetStatus(12).Position > 0);
            teaching.MouseUpPositionPlus.Execute(null);
            // 200 ms lets the stop take effect; the further 300 ms shows the fingers no longer
            // move.
            Thread.Sleep(200);
            int released = controller.GetStatus(12).Position;
            Thread.Sleep(300);
            Assert.Equal(released, controller.GetStatus(12).Position);
            // The upper bound 179 shows the fingers stopped before the object, where closing would
            // end anyway.
            Assert.InRange(released, 1, 179);

            // A quick press and release: the stop still follows the move.
            for (int i = 0; i < 5; i++)
            {
                // Press and release with no pause: the test expects the stop to arrive after the
                // move, or the fingers would keep closing.
                teaching.MouseDownPositionPlus.Execute(null);
                teaching.MouseUpPositionPlus.Execute(null);
                Thread.Sleep(200);
                released = controller.GetStatus(12).Position;
                Thread.Sleep(300);
                Assert.Equal(released, controller.GetStatus(12).Position);
            }
        }

        [Fact]
        public void SpeedAndForceStepByThreeWithinZeroTo255()
        {
            // Each click moves by 3 and clamps to 0..255: 100 + 3 = 103, 103 - 6 = 97, 254 + 3
            // clamps to 255, 1 - 3 clamps to 0.
            teaching.Speed = 100;
            teaching.ClickSpeedPlus.Execute(null);
            Assert.Equal(103, teaching.Speed);
            teaching.ClickSpeedMinus.Execute(null);
            teaching.ClickSpeedMinus.Execute(null);
            Assert.Equal(97, teaching.Speed);
            teaching.Speed = 254;
            teaching.ClickSpeedPlus.Execute(null);
            Assert.Equal(255, teaching.Speed);
            teaching.Speed = 1;
            teaching.ClickSpeedMinus.Execute(null);
            Assert.Equal(0, teaching.Speed);
            teaching.ClickSpeedMax.Execute(null);
            Assert.Equal(255, teaching.Speed);
            teaching.ClickSpeedMin.Execute(null);
            Assert.Equal(0, teaching.Speed);

            teaching.Force = 254;
            teaching.ClickForcePlus.Execute(null);
            Assert.Equal(255, teaching.Force);
            // Stepping from the clamped 255 gives 252, so a step starts from the clamped value,
            // not from 257.
            teaching.ClickForceMinus.Execute(null);
            Assert.Equal(252, teaching.Force);
            teaching.Force = 1;
            teaching.ClickForceMinus.Execute(null);
            Assert.Equal(0, teaching.Force);
            teaching.ClickForceMax.Execute(null);
            Assert.Equal(255, teaching.Force);
            teaching.ClickForceMin.Execute(null);
            Assert.Equal(0, teaching.Force);
        }

        [Fact]
        public void CancelHandsOverNoGripAndHidesTheScreen()
        {
            string requested = null;
            // Subscribing on the publisher thread sets requested before Execute returns.
            Program.Get<IEventAggregator>().GetEvent<RequestNavigationEvent>().Subscribe(x => requested = x, ThreadOption.PublisherThread);
            Program.Get<MainViewModel>().ClickCancel.Execute(null);

            var data = controller.TeachingData;
            Assert.False(data.IsOK);
            // After cancel, the teaching data carries no grip: IsOK is false and every field is
            // -1.
            Assert.Equal(new[] { -1, -1, -1, -1 }, new[] { data.GripperId, data.Position, data.Speed, data.Force });
            Assert.Equal("hide", requested);
        }
    }
}
