/*
 * Drives the controller shared by all tests against the serial gripper program on the port named
 * by GRIPPER_PORT, covering connect, node scan, auto-connect, activation and a closing move. Tests
 * run one at a time and reuse one controller, so each test connects or reconnects itself instead
 * of relying on an earlier test. WaitFor polls GetStatus and is reused by TeachingTests.
 */
using System;
using System.IO;
using System.Threading;
using solvivio.gripper.controllers;
using solvivio.gripper.module.grippers.ViewModels;
using Xunit;

namespace solvivio.gripper.tests
{
    /// <summary>
    /// Against the stand-in line: grippers 9 and 12, an object at 180. Only gripper 12 is ever
    /// activated here, so gripper 9 stays reset.
    /// </summary>
    public class ControllerTests
    {
        readonly SolvivioGripperController controller = Program.Get<SolvivioGripperController>();

        /// <summary>
        /// Reads the gripper until the condition holds, for at most five seconds.
        /// </summary>
        internal static SolvivioGripperStatus WaitFor(SolvivioGripperController controller, byte id, Func<SolvivioGripperStatus, bool> condition)
        {
            var status = controller.GetStatus(id);
            // Up to 50 tries 100 ms apart make the five seconds; the last status is returned even
            // if the condition never held, so callers assert on the result.
            for (int i = 0; i < 50 && !condition(status); i++)
            {
                Thread.Sleep(100);
                status = controller.GetStatus(id);
            }
            return status;
        }

        [Fact]
        public void ScanFindsExactlyTheGrippersOnTheLine()
        {
            controller.Connect(Program.GripperPort);
            Assert.True(controller.IsInitialized);
            controller.ScanNodes();
            // The gripper program answers only the ids on its command line, so the scan finds
            // these two.
            Assert.Equal(new byte[] { 9, 12 }, controller.Grippers);
            // Id 10 is not on the line, so no reply comes and the read ends in a timeout.
            Assert.Throws<TimeoutException>(() => controller.GetStatus(10));
        }

        [Fact]
        public void APortThatDoesNotExistThrows()
        {
            // ThrowsAny accepts any IOException subclass the failed open raises, and the
            // controller must stay uninitialized afterwards.
            Assert.ThrowsAny<IOException>(() => controller.Connect("/dev/ttyUSB-missing"));
            Assert.False(controller.IsInitialized);
        }

        [Fact]
        public void AutoConnectChoosesThePortWithAGripper()
        {
            // Disconnecting first makes AutoConnect start with no port and pick the one where a
            // gripper answers.
            controller.Disconnect();
            controller.AutoConnect();
            Assert.Equal(Program.GripperPort, controller.ComPort);
            Assert.True(controller.IsInitialized);
            Assert.Equal(new byte[] { 9, 12 }, controller.Grippers);
        }

        [Fact]
        public void ActivationShowsOnTheActivatedGrippersPanelOnly()
        {
            controller.Connect(Program.GripperPort);
            controller.ActivateAndWait(12);
            Assert.True(controller.GetStatus(12).IsGripperActivated);

            var panel12 = Program.Get<GripperSummaryViewModel>();
            panel12.GripperId = 12;
            // No test activates gripper 9, so its status reports activation 0 and its panel must
            // stay off.
            var panel9 = Program.Get<GripperSummaryViewModel>();
            panel9.GripperId = 9;
            Assert.True(panel12.IsActivated);
            Assert.False(panel9.IsActivated);
        }

        [Fact]
        public void ClosingOntoTheObjectReportsIt()
        {
            controller.Connect(Program.GripperPort);
            controller.ActivateAndWait(12);
            // Opening to 0 first clears any object from an earlier grip, since the gripper program
            // drops its object flag on every opening step.
            controller.Move(0, 255, 50, 12);
            Assert.False(WaitFor(controller, 12, x => x.Position == 0).IsObjectDetected);
            // Closing toward 255 passes the object at 180, where the gripper program stops the
            // fingers and sets the object flag, so the position reads 180 rather than 255.
            controller.Move(255, 255, 50, 12);
            var status = WaitFor(controller, 12, x => x.IsObjectDetected);
            Assert.True(status.IsObjectDetected);
            Assert.Equal(180, status.Position);
        }
    }
}
