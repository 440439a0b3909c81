// Stand-in for the gripper hardware: one or more grippers on a serial line, answering Modbus RTU
// as this gripper family does (function 16 to the command registers from 0x03E8, function 4 from
// the status registers at 0x07D0), silent to other ids and to frames with a bad CRC.
// Usage: gripper PORT [--object POSITION] ID...
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

class Gripper
{
    /// <summary>Action request, two zero bytes, position request, speed, force.</summary>
    readonly byte[] command = new byte[6];
    /// <summary>0 reset, 1 activating, 3 activation done.</summary>
    int activation;
    DateTime activatingSince;
    int position;
    bool objectMet;

    public void Write(int offset, byte[] data, int start, int count)
    {
        Array.Copy(data, start, command, offset, count);
        if ((command[0] & 1) == 0)
        {
            activation = 0;
        }
        else if (activation == 0)
        {
            activation = 1;
            activatingSince = DateTime.UtcNow;
        }
    }

    bool GoTo
    {
        get { return (command[0] & 8) != 0; }
    }

    /// <summary>
    /// One 10 ms tick: activation ends 200 ms after it began; with go to set, the fingers move
    /// toward the request by 1 + speed / 16, and closing onto the object stops there.
    /// </summary>
    public void Step(int? objectPosition)
    {
        if (activation == 1 && DateTime.UtcNow - activatingSince > TimeSpan.FromMilliseconds(200))
        {
            activation = 3;
        }
        int request = command[3];
        if (activation != 3 || !GoTo || position == request)
        {
            return;
        }
        int step = 1 + command[4] / 16;
        if (request < position)
        {
            position = Math.Max(request, position - step);
            objectMet = false;
            return;
        }
        int next = Math.Min(request, position + step);
        if (objectPosition.HasValue && position <= objectPosition && request > objectPosition && next >= objectPosition)
        {
            next = objectPosition.Value;
            objectMet = true;
        }
        position = next;
    }

    /// <summary>
    /// Status, reserved, fault, position request echo, position, current.
    /// </summary>
    public byte[] Status()
    {
        int detected = objectMet ? 2 : GoTo && position != command[3] ? 0 : 3;
        int status = (command[0] & 9) | activation << 4 | detected << 6;
        return new byte[] { (byte)status, 0, 0, command[3], (byte)position, 0 };
    }
}

static class Program
{
    static readonly int[] crcTable = Enumerable.Range(0, 256).Select(value =>
    {
        for (int bit = 0; bit < 8; bit++)
        {
            value = (value >> 1) ^ (value & 1) * 0xA001;
        }
        return value;
    }).ToArray();

    static int Crc(byte[] frame, int length)
    {
        int crc = 0xFFFF;
        for (int i = 0; i < length; i++)
        {
            crc = (crc >> 8) ^ crcTable[(crc ^ frame[i]) & 0xFF];
        }
        return crc;
    }

    static byte[] WithCrc(byte[] reply)
    {
        int crc = Crc(reply, reply.Length);
        return reply.Concat(new[] { (byte)crc, (byte)(crc >> 8) }).ToArray();
    }

    static void Main(string[] args)
    {
        int? objectPosition = null;
        var grippers = new Dictionary<byte, Gripper>();
        for (int i = 1; i < args.Length; i++)
        {
            if (args[i] == "--object")
            {
                objectPosition = int.Parse(args[++i]);
            }
            else
            {
                grippers[byte.Parse(args[i])] = new Gripper();
            }
        }
        new Thread(() =>
        {
            while (true)
            {
                lock (grippers)
                {
                    foreach (var gripper in grippers.Values)
                    {
                        gripper.Step(objectPosition);
                    }
                }
                Thread.Sleep(10);
            }
        }) { IsBackground = true }.Start();

        // A status read and a command for a gripper off the line are answered first, so that no
        // reply on the line waits for the JIT compiler.
        var warmUp = WithCrc(new byte[] { 0, 16, 0x03, 0xE8, 0, 3, 6, 1, 0, 0, 0, 0, 0 }).Concat(WithCrc(new byte[] { 0, 4, 0x07, 0xD0, 0, 3 }));
        Serve(new List<byte>(warmUp), new Dictionary<byte, Gripper> { { 0, new Gripper() } }, reply => { });

        using (var line = new FileStream(args[0], FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1))
        {
            Console.WriteLine("ready");
            var received = new List<byte>();
            var chunk = new byte[256];
            int count;
            while ((count = line.Read(chunk, 0, chunk.Length)) > 0)
            {
                received.AddRange(chunk.Take(count));
                Serve(received, grippers, reply =>
                {
                    line.Write(reply, 0, reply.Length);
                    line.Flush();
                });
            }
        }
    }

    /// <summary>
    /// Takes every whole frame from the start of received and sends the answers of the grippers
    /// it is for; a frame with a bad CRC is passed over one byte at a time.
    /// </summary>
    static void Serve(List<byte> received, Dictionary<byte, Gripper> grippers, Action<byte[]> send)
    {
        while (received.Count >= 8)
        {
            // A write carries its byte count at 6 (at most 3 registers); a read is 8 bytes.
            int length = received[1] == 16 ? 9 + received[6] : 8;
            if (received[1] == 16 && received[6] > 6)
            {
                received.RemoveAt(0);
                continue;
            }
            if (received.Count < length)
            {
                break;
            }
            var frame = received.GetRange(0, length).ToArray();
            if (Crc(frame, length - 2) != (frame[length - 2] | frame[length - 1] << 8))
            {
                received.RemoveAt(0);
                continue;
            }
            received.RemoveRange(0, length);
            Gripper gripper;
            if (grippers.TryGetValue(frame[0], out gripper))
            {
                var reply = Answer(gripper, frame, grippers);
                if (reply != null)
                {
                    send(reply);
                }
            }
        }
    }

    static byte[] Answer(Gripper gripper, byte[] frame, object padlock)
    {
        int start = frame[2] << 8 | frame[3];
        int registers = frame[4] << 8 | frame[5];
        lock (padlock)
        {
            if (frame[1] == 4 && start >= 0x07D0 && start + registers <= 0x07D3)
            {
                var data = gripper.Status().Skip((start - 0x07D0) * 2).Take(registers * 2);
                return WithCrc(new[] { frame[0], frame[1], (byte)(registers * 2) }.Concat(data).ToArray());
            }
            if (frame[1] == 16 && start >= 0x03E8 && start + registers <= 0x03EB && frame[6] == registers * 2)
            {
                gripper.Write((start - 0x03E8) * 2, frame, 7, registers * 2);
                return WithCrc(frame.Take(6).ToArray());
            }
            return null;
        }
    }
}
