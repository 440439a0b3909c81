using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.IO;
using System.IO.Ports;
using System.Threading;

namespace solvivio.gripper.controllers
{
    /// <summary>
    /// Drives the grippers on one RS-485 line with Modbus RTU (115200 baud, 8 data bits, no parity,
    /// one stop bit, slave ids 1 to 247). One request is on the line at a time: its reply is read
    /// whole and checked before the next request goes out.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class SolvivioGripperController
    {
        public enum _ControlOwner { None, Local, WebService }

        const byte ReadInputRegisters = 4;
        const byte WriteMultipleRegisters = 16;
        const byte ActionActivate = 0x01;
        const byte ActionGoTo = 0x08;
        /// <summary>Short enough that a scan of every id on a silent line takes about 10 s.</summary>
        const int ReplyTimeout = 40;
        const int ActivationTimeout = 15000;

        readonly object padlock = new object();
        SerialPort port;

        public SolvivioGripperController()
        {
            Grippers = new ObservableCollection<byte>();
        }

        public _ControlOwner ControlOwner { get; set; }

        /// <summary>The ids found by the last scan; the same collection for the controller's whole life.</summary>
        public ObservableCollection<byte> Grippers { get; private set; }

        public string ComPort { get; private set; }

        public bool IsInitialized
        {
            get
            {
                var current = port;
                return current != null && current.IsOpen;
            }
        }

        /// <summary>The last grip handed over by the teaching screen; null while none was.</summary>
        public SolvivioGripperTeachingData TeachingData { get; private set; }

        public string[] GetPortNames()
        {
            return SerialPort.GetPortNames();
        }

        /// <summary>
        /// Throws when the port cannot be opened.
        /// </summary>
        public void Connect(string portName)
        {
            lock (padlock)
            {
                Disconnect();
                var opened = new SerialPort(portName, 115200, Parity.None, 8, StopBits.One) { ReadTimeout = ReplyTimeout };
                opened.Open();
                port = opened;
                ComPort = portName;
            }
        }

        public void Disconnect()
        {
            lock (padlock)
            {
                if (port != null)
                {
                    port.Close();
                    port = null;
                }
            }
        }

        /// <summary>
        /// Keeps the first port of the machine on which a gripper answers.
        /// </summary>
        public void AutoConnect()
        {
            foreach (var portName in GetPortNames())
            {
                try
                {
                    Connect(portName);
                    ScanNodes();
                    if (Grippers.Count > 0)
                    {
                        return;
                    }
                }
                catch (Exception)
                {
                    // A port that cannot be opened or read has no gripper to offer.
                }
                Disconnect();
            }
            throw new IOException("No gripper answers on any serial port.");
        }

        /// <summary>
        /// Refills Grippers with every id that answers a status read, in order.
        /// </summary>
        public void ScanNodes()
        {
            lock (padlock)
            {
                Grippers.Clear();
                for (int id = 1; id <= 247; id++)
                {
                    try
                    {
                        ReadStatus((byte)id);
                        Grippers.Add((byte)id);
                    }
                    catch (TimeoutException)
                    {
                    }
                    catch (InvalidDataException)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Throws TimeoutException when the gripper does not answer.
        /// </summary>
        public SolvivioGripperStatus GetStatus(byte id)
        {
            var reply = ReadStatus(id);
            int status = reply[3];
            int detected = status >> 6;
            return new SolvivioGripperStatus
            {
                IsGripperActivated = (status >> 4 & 3) == 3,
                IsObjectDetected = detected == 1 || detected == 2,
                Position = reply[7]
            };
        }

        /// <summary>
        /// Resets the gripper, asks it to activate and waits until activation is done.
        /// </summary>
        public void ActivateAndWait(byte id)
        {
            WriteCommand(id, 0, 0, 0, 0);
            WriteCommand(id, ActionActivate, 0, 0, 0);
            var deadline = DateTime.UtcNow.AddMilliseconds(ActivationTimeout);
            while (!GetStatus(id).IsGripperActivated)
            {
                if (DateTime.UtcNow > deadline)
                {
                    throw new TimeoutException("Gripper " + id + " did not finish its activation.");
                }
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// Position, speed and force each run from 0 (open, slowest, weakest) to 255.
        /// </summary>
        public void Move(byte position, byte speed, byte force, byte id)
        {
            WriteCommand(id, ActionActivate | ActionGoTo, position, speed, force);
        }

        /// <summary>
        /// Clears go to, so the gripper holds where it is.
        /// </summary>
        public void Stop(byte id)
        {
            WriteCommand(id, ActionActivate, 0, 0, 0);
        }

        public void SetTeachingData(SolvivioGripperTeachingData data)
        {
            TeachingData = data;
        }

        /// <summary>
        /// Writes the three command registers from 0x03E8: action request, two zero bytes,
        /// position, speed and force.
        /// </summary>
        void WriteCommand(byte id, byte action, byte position, byte speed, byte force)
        {
            Transact(new byte[] { id, WriteMultipleRegisters, 0x03, 0xE8, 0, 3, 6, action, 0, 0, position, speed, force }, 8);
        }

        /// <summary>
        /// Reads the three status registers from 0x07D0; the reply's data starts at byte 3.
        /// </summary>
        byte[] ReadStatus(byte id)
        {
            return Transact(new byte[] { id, ReadInputRegisters, 0x07, 0xD0, 0, 3 }, 11);
        }

        byte[] Transact(byte[] request, int replyLength)
        {
            lock (padlock)
            {
                if (!IsInitialized)
                {
                    throw new InvalidOperationException("The serial port is not open.");
                }
                var frame = new byte[request.Length + 2];
                request.CopyTo(frame, 0);
                int crc = Crc(request, request.Length);
                frame[request.Length] = (byte)crc;
                frame[request.Length + 1] = (byte)(crc >> 8);
                port.DiscardInBuffer();
                port.Write(frame, 0, frame.Length);

                var reply = new byte[replyLength];
                for (int read = 0; read < replyLength;)
                {
                    read += port.Read(reply, read, replyLength - read);
                }
                crc = Crc(reply, replyLength - 2);
                if (reply[0] != request[0] || reply[1] != request[1]
                    || reply[replyLength - 2] != (byte)crc || reply[replyLength - 1] != (byte)(crc >> 8))
                {
                    throw new InvalidDataException("Gripper " + request[0] + " sent a reply that does not fit its request.");
                }
                return reply;
            }
        }

        /// <summary>
        /// CRC-16/MODBUS: initial value 0xFFFF, reflected polynomial 0xA001.
        /// </summary>
        static int Crc(byte[] data, int length)
        {
            int crc = 0xFFFF;
            for (int i = 0; i < length; i++)
            {
                crc ^= data[i];
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xA001 : crc >> 1;
                }
            }
            return crc;
        }
    }
}
