// Stand-in for the simulation server (port 9386) and the display (port 9387), with plain rules:
// a 20 m by 16 m field centred on the origin, robots that turn and drive in real time, and a
// weapon that takes 10 health from the nearest other robot within 6 m.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;

namespace SimulationServer
{
    public class Server
    {
        class Robot
        {
            public int Id;
            public string Name, Owner;
            public double X, Y, Orientation, DesiredOrientation, Throttle, Health = 100, Money = 1000;
            public Robot Killer;
        }

        const double FieldWidth = 20, FieldHeight = 16;
        static readonly object gate = new object();
        static readonly List<Robot> simulation = new List<Robot>();
        static int lastId;
        static DateTime lastAdvance = DateTime.UtcNow;

        static void Main()
        {
            Start();
            Console.WriteLine("Simulation server on port 9386, display on port 9387");
            Thread.Sleep(Timeout.Infinite);
        }

        public static void Start()
        {
            Listen(9386, Serve);
            Listen(9387, Display);
        }

        static void Listen(int port, Action<StreamReader, StreamWriter> serve)
        {
            TcpListener listener = TcpListener.Create(port);
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    new Thread(() =>
                    {
                        using (client)
                        {
                            NetworkStream stream = client.GetStream();
                            serve(new StreamReader(stream), new StreamWriter(stream) { AutoFlush = true, NewLine = "\n" });
                        }
                    }) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
        }

        static void Display(StreamReader reader, StreamWriter writer)
        {
            for (string line; (line = reader.ReadLine()) != null;)
            {
                Console.WriteLine("display: " + line);
                writer.WriteLine("ok");
            }
        }

        // Serves one connection as one robot, which leaves the simulation when the connection closes.
        static void Serve(StreamReader reader, StreamWriter writer)
        {
            Robot robot = null;
            try
            {
                for (string line; (line = reader.ReadLine()) != null;)
                {
                    string answer;
                    lock (gate)
                    {
                        Advance();
                        try
                        {
                            answer = string.Join("\t", Handle(ref robot, line.Split('\t')).Select(value => Convert.ToString(value, CultureInfo.InvariantCulture)).Prepend("ok"));
                        }
                        catch (Exception e)
                        {
                            answer = "error\t" + e.Message;
                        }
                    }
                    writer.WriteLine(answer);
                }
            }
            catch (IOException)
            {
            }
            lock (gate)
                simulation.Remove(robot);
        }

        static object[] Handle(ref Robot robot, string[] call)
        {
            string name = call[0];
            double Number(int index) => double.Parse(call[index], CultureInfo.InvariantCulture);
            if (name == "GetPlayingFieldSize")
                return new object[] { FieldWidth, FieldHeight };
            if (name == "CreateRobot")
            {
                robot = new Robot { Id = ++lastId };
                return new object[] { robot.Id };
            }
            if (robot == null)
                throw new Exception("No robot created");
            if (robot.Health <= 0 && name != "GetHealth" && name != "GetKiller")
                throw new Exception("Robot destroyed");
            switch (name)
            {
                case "SetName": robot.Name = call[1]; break;
                case "SetOwner": robot.Owner = call[1]; break;
                case "SetColour": break;
                case "GetMoney": return new object[] { robot.Money };
                case "PurchaseEngine":
                case "PurchaseSensor":
                case "PurchaseBattery":
                case "PurchaseTurret":
                case "PurchaseWeapon":
                case "PurchaseSolarPanel": robot.Money -= Enumerable.Range(1, call.Length - 1).Sum(Number); break;
                case "EnterSimulation": simulation.Add(robot); break;
                case "GetPosition": return new object[] { robot.X, robot.Y };
                case "GetOrientation": return new object[] { robot.Orientation };
                case "SetDesiredOrientation": robot.DesiredOrientation = Number(1); break;
                case "SetThrottle": robot.Throttle = Math.Clamp(Number(1), -100, 100); break;
                case "FireWeapon": Fire(robot); break;
                case "GetHealth": return new object[] { robot.Health };
                case "GetKiller": return new object[] { robot.Killer.Id, robot.Killer.Owner, robot.Killer.Name };
                default: throw new Exception("Unknown call " + name);
            }
            return new object[0];
        }

        // Moves every robot in the simulation on by the time since the last advance.
        static void Advance()
        {
            DateTime now = DateTime.UtcNow;
            double seconds = (now - lastAdvance).TotalSeconds;
            lastAdvance = now;
            foreach (Robot robot in simulation)
            {
                double turn = Wrap(robot.DesiredOrientation - robot.Orientation);
                robot.Orientation = Wrap(robot.Orientation + Math.Clamp(turn, -4 * seconds, 4 * seconds));
                double distance = robot.Throttle / 100 * 10 * seconds;
                robot.X = Math.Clamp(robot.X + distance * Math.Cos(robot.Orientation), -FieldWidth / 2, FieldWidth / 2);
                robot.Y = Math.Clamp(robot.Y + distance * Math.Sin(robot.Orientation), -FieldHeight / 2, FieldHeight / 2);
            }
        }

        // An angle in (-pi, pi].
        static double Wrap(double angle) => Math.PI - ((Math.PI - angle) % (2 * Math.PI) + 2 * Math.PI) % (2 * Math.PI);

        static void Fire(Robot shooter)
        {
            Robot target = simulation.Where(other => other != shooter).MinBy(other => Distance(shooter, other));
            if (target == null || Distance(shooter, target) > 6)
                return;
            target.Health -= 10;
            if (target.Health > 0)
                return;
            target.Killer = shooter;
            simulation.Remove(target);
            Console.WriteLine("Robot {0} destroyed by robot {1}", target.Id, shooter.Id);
        }

        static double Distance(Robot a, Robot b) => double.Hypot(a.X - b.X, a.Y - b.Y);
    }
}
