using System;
using VecNet;
using ControllerNet;
using GraphicsNet;


namespace SimpleRobotNet
{
    /// <summary>
    /// Drives one robot from Main: it parses the arguments, connects to the server and optionally
    /// to a display client, buys equipment, enters the simulation, then loops forever, steering
    /// between targets and calling doCombat near them.
    /// </summary>
    class SimpleRobot
    {
        /// <summary>
        /// Source of the random offset of 0.0 to 0.9 radians added to each required orientation.
        /// </summary>
        static Random m_random = new Random();

        /// <summary>
        /// Static so doCombat uses the same connected controller that Main creates; doCombat must
        /// not run before Main assigns it.
        /// </summary>
        static Controller controller;

        /// <summary>
        /// Graphic IDs passed to the graphics object; only the playing-field ID is used in this
        /// code.
        /// </summary>
        static int GRAPHIC_ID_PLAYING_FIELD = 1;
        static int GRAPHIC_ID_ROBOT = 2;
        static int GRAPHIC_ID_SEARCH_TARGET = 3;
        static int GRAPHIC_ID_ENEMY = 4;

        [STAThread]
        static void Main(string[] args)
        {
            try
            {
                // Filled in by GetPlayingFieldSize through ref; they stay 0.0 until that call.
                double fieldWidth = 0.0, fieldHeight = 0.0;   // readonly parameters
                // Written only by GetKiller, after the loop throws while health is zero or below.
                int killerId = 0;
                string killerOwner = null;
                string killerName = null;
                string serverAddress = "localhost";
                Console.WriteLine("Simple Robot Sample\n");

                bool displayClientPresent = false;

                // Arguments come as flag/value pairs, so an odd count means a flag has no value;
                // "/s host /d" would otherwise read past the array at args[i + 1].
                if (args.Length % 2 != 0)
                    throw new Exception("Expected an even number of arguments");

                for (int i = 0; i < args.Length; i += 2)
                {
                    // "/s" sets the server host; "/d" takes an integer where any nonzero value
                    // turns on the display client, and int.Parse throws on non-numeric text, which
                    // the outer catch reports.
                    if (args[i] == "/s")
                        serverAddress = args[i + 1];
                    else if (args[i] == "/d")
                        displayClientPresent = int.Parse(args[i + 1]) != 0;
                    else
                        throw new Exception("Invalid argument " + args[i]);
                }

                // create a robot controller
                controller = new Controller();

                // connect to the server
                controller.Connect(serverAddress, 9386);

                // create a graphics 
                Graphics graphics = new Graphics();

                // The display client is always reached on localhost, whatever the /s server
                // address.
                if (displayClientPresent) 
                    graphics.Connect("localhost", 9387);

                controller.GetPlayingFieldSize(ref fieldWidth, ref fieldHeight);

                Console.WriteLine("Playing field size is {0}m x {1}m", fieldWidth, fieldHeight);

                // Draw the field only when a display connection was made above.
                if (displayClientPresent)
                {
                    graphics.SetToRectangle(GRAPHIC_ID_PLAYING_FIELD, new Vec(0, 0), fieldWidth, fieldHeight, 0, 4, 0, 0, 139);
                }

                // create a robot
                int robotId = controller.CreateRobot();

                Console.WriteLine("Robot ID is {0}", robotId);

                // give it a name
                controller.SetName("5");

                // indicate who wrote it
                controller.SetOwner("Elsavex");

                // give it a colour
                controller.SetColour(0, 0, 255);

                // Printed before and after the purchases so the difference shows what the
                // equipment cost.
                Console.WriteLine("Robot has ${0} to spend on equipment", controller.GetMoney());

                // give it an engine
                controller.PurchaseEngine(13.5, 45.5);

                // add a sensor
                controller.PurchaseSensor(15.0, 5.0, 1.0);

                // add a battery
                controller.PurchaseBattery(50.0);

                // add a turret
                controller.PurchaseTurret(0.0, 0.0);

                // add a weapon
                controller.PurchaseWeapon(0.5, 2.2, 6.0, 0.4);

                // add a solar panel
                controller.PurchaseSolarPanel(1.5);

                Console.WriteLine("Robot has ${0} remaining after purchasing equipment", controller.GetMoney());

                // now that we've purchased the robot, we tell the controller to enter the simulation
                controller.EnterSimulation();


                // get the robot's current position and angle
                Vec current_pos = controller.GetPosition();

                try
                {
                    Console.WriteLine("\nUse ctrl+C to stop\n");

                    // run continuously until the robot fails
                    Vec target_pos = current_pos;
                    // The first target sits 2 m in from half the field size on each axis; a 40 x
                    // 30 field gives (18, 13).
                    target_pos.x = fieldWidth / 2.0 - 2.0;
                    target_pos.y = fieldHeight / 2.0 - 2.0;

                    // flip_x alternates which axis is negated at each arrival, so the targets
                    // cycle (18,13) → (18,-13) → (-18,-13) → (-18,13) → (18,13).
                    bool flip_x = false;
                    // Forces one doCombat on the first pass even when far from the target.
                    bool bJustStarted = true;
                    // Runs until a controller call throws; the catch below then checks whether the
                    // robot died.
                    while (true)
                    {
                        Vec our_pos = controller.GetPosition();
                        double our_orient = controller.GetOrientation();
                        double required_orient;

                        Vec seek_vector = target_pos - our_pos;

                        // if we're within 6 meters of the target or we just started, do our little dance
                        if (seek_vector.Length() < 6.0 || bJustStarted)
                            {
                                // Within 6 m this runs on every iteration, so the robot repeats it
                                // until it gets within 3 m and the target changes.
                                doCombat();
                                bJustStarted = false;
                            }

                        // if we're close to target, calculate a new one
                        if (seek_vector.Length() < 3.0)
                        {
                            // new target
                            if (flip_x)
                                target_pos.x = - target_pos.x;
                            else
                                target_pos.y = - target_pos.y;

                            flip_x = !flip_x;
                            Console.WriteLine("New target position is {0:f1}, {1:f1}", target_pos.x, target_pos.y);
                            bJustStarted = false;
                            // Recomputed so the heading below points at the new target, not the
                            // one just reached.
                            seek_vector = target_pos - our_pos;
                        }

                        // Adds π so the robot faces away from the target, plus Next(10)/10.0
                        // radians of jitter; the negative throttles below then move it in reverse.
                        required_orient = seek_vector.GetAngle() + Math.PI + m_random.Next(10) / 10.0;
                        controller.SetDesiredOrientation(required_orient);
                        // Wraps the heading error into [-π, π); required 7.0 and current 0.2 give
                        // 6.8, minus 2π ≈ 0.52 rad.
                        double delta = required_orient - our_orient;
                        while (delta < -Math.PI)
                            delta += 2.0 * Math.PI;
                        while (delta >= Math.PI)
                            delta -= 2.0 * Math.PI;

                        // Full reverse only within 5 degrees (about 0.087 rad) of the required
                        // heading; otherwise a slow -15 while turning.
                        if (Math.Abs(delta) < (5.0 * Math.PI / 180.0))
                            controller.SetThrottle(-100.0);
                        else
                            controller.SetThrottle(-15.0);
                    }
                }
                catch (Exception e2)
                {
                    // A failure with health at or below zero is treated as the robot's death and
                    // records its killer; any other failure goes to the outer handler.
                    if (controller.GetHealth() <= 0.0)
                    {
                        controller.GetKiller(ref killerId, ref killerOwner, ref killerName);
                    }
                    else
                        throw e2;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("An exception occurred: {0}", e.Message);
                // Waits for Enter so the message stays visible before the program exits.
                Console.ReadLine();
            }
        }


        /// <summary>
        /// Fires, reverses for 430 ms, fires again and leaves the throttle at full reverse; the
        /// sleep blocks the main loop, so steering pauses while this runs.
        /// </summary>
        static void doCombat()
        {
            // fire forward
            controller.SetThrottle(50.0);
            controller.FireWeapon();

            // reverse backwards
            controller.SetThrottle(-100.0);
            System.Threading.Thread.Sleep(430);

            // fire back
            controller.SetThrottle(50.0);
            controller.FireWeapon();

            // reverse forward
            controller.SetThrottle(-100.0);
       }

    }
}
