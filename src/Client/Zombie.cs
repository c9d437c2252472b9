/*
 * Holds one moving target on screen: its position, rotation wobble, score value and alive flag.
 * Spawn resets an instance so it can be reused. Update runs only while alive. It rocks the
 * rotation back and forth, moves the target along one of seven paths chosen by movestyle, and
 * marks it dead once it crosses that path's exit x. Step size, rotation rate, drawn size and layer
 * depth all scale with pos.Y, so targets lower on screen look nearer, larger and faster. Draw
 * picks one of four textures by textureType and records the drawn bounds in the public DrawRect.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TalbeZo
{
    class Zombie
    {
        public float Rotation;
        public Vector2 pos;
        Texture2D ZombieDrawTex, ZombieCarDrawTex, ZombieCarLeftDrawTex, ScoreDrawTex;
        public Rectangle DrawRect;
        /// <summary>
        /// Must be "zombie", "zombiecar", "zombiecarLeft" or "score". Any other value makes Draw
        /// skip drawing and leave DrawRect unchanged.
        /// </summary>
        public string textureType = "zombie";
        public int score = 100;
        /// <summary>
        /// False on construction, so a new instance does not move until Spawn is called.
        /// </summary>
        public bool isalive;

        /// <summary>
        /// Base speeds. Each Update step is speed × pos.Y / 500, so at Y = 250 an x step is 10 ×
        /// 0.5 = 5 pixels.
        /// </summary>
        float xspeed = 10;
        float yspeed = 10;
        /// <summary>
        /// Paths 1 to 7. Any other value leaves the position fixed while the rotation still rocks.
        /// </summary>
        int movestyle = 1;
        bool rotateleft;
        /// <summary>
        /// Used only by paths 6 and 7 to mark the turn back.
        /// </summary>
        bool isReturning;

        public Zombie( Texture2D zombietex, Texture2D zombieCar, Texture2D zombieCar2, Texture2D scoreTex)
        {
            ZombieDrawTex = zombietex;
            ScoreDrawTex = scoreTex;
            ZombieCarDrawTex = zombieCar;
            ZombieCarLeftDrawTex = zombieCar2;
        }

        public void Update( GameTime gametime)
        {
            if (isalive)
            {
                // Rotation is in degrees and changes by pos.Y / 500 per Update. It climbs until
                // above 5, then falls until below -5. At Y = 500 the step is 1°, so it goes 0, 1,
                // … 6, then turns back.
                if (rotateleft)
                {
                    Rotation += (1 * (pos.Y) / 500f);
                    if (Rotation > 5)
                        rotateleft = false;
                    else
                        rotateleft = true;
                }
                else
                {
                    Rotation -= (1 * (pos.Y) / 500f);
                    if (Rotation < -5)
                        rotateleft = true;
                }

                // Path 1 moves right and ends past x = 900. Path 2 moves left and ends below x =
                // -100.
                if (movestyle == 1)
                {
                    pos.X += xspeed * (pos.Y / 500f);
                    if (pos.X > 900)
                    {
                        isalive = false;
                    }
                }
                else if (movestyle == 2)
                {
                    pos.X -= xspeed * (pos.Y / 500f);
                    if (pos.X < -100)
                    {
                        isalive = false;
                    }
                }
                else if (movestyle == 3)
                {
                    // Path 3 moves right while bobbing. yspeed flips once Y is 100 or more away
                    // from 400, so Y swings roughly between 300 and 500. Path 4 mirrors this,
                    // moving left.
                    pos.X += xspeed * (pos.Y / 500f);
                    if (Math.Abs(pos.Y - 400) >= 100)
                        yspeed *= -1;

                    pos.Y += yspeed * (pos.Y / 500f);

                    if (pos.X > 900)
                    {
                        isalive = false;
                    }
                }
                else if (movestyle == 4)
                {
                    pos.X -= xspeed * (pos.Y / 500f);
                    if (Math.Abs(pos.Y - 400) >= 100)
                        yspeed *= -1;

                    pos.Y -= yspeed * (pos.Y / 500f);

                    if (pos.X < -100)
                    {
                        isalive = false;
                    }
                }
                else if (movestyle == 5)
                {
                    // Path 5 moves left like path 2 but ends only below x = -500.
                    pos.X -= xspeed * (pos.Y / 500f);
                    if (pos.X < -500)
                    {
                        isalive = false;
                    }
                }
                else if (movestyle == 6)
                {
                    // Path 6 moves right until x reaches 400, then turns back and ends below x =
                    // -100.
                    if (!isReturning)
                    {
                        pos.X += xspeed * (pos.Y / 500f);
                        if (pos.X >= 400)
                            isReturning = true;
                    }
                    else if (isReturning)
                    {
                        pos.X -= xspeed * (pos.Y / 500f);
                        if (pos.X < -100)
                        {
                            isalive = false;
                        }
                    }
                }
                else if(movestyle == 7)
                {
                    // Path 7 moves left until x drops to 400, then turns back and ends at x = 900.
                    if (!isReturning)
                    {
                        pos.X -= xspeed * (pos.Y / 500f);
                        if (pos.X <= 400)
                            isReturning = true;
                    }
                    else if (isReturning)
                    {
                        pos.X += xspeed * (pos.Y / 500f);
                        if (pos.X >= 900)
                        {
                            isalive = false;
                        }
                    }
                }
            }
        }
        public void Draw(SpriteBatch sb)
        {
            switch (textureType)
            {
                case "zombie":
                    // Size scales by Y / 500, so at Y = 250 a 100×80 texture draws as 50×40.
                    // Rotation turns around the top-left corner. Layer depth Y / 1000 affects
                    // order only if the caller's SpriteBatch sorts by depth.
                    DrawRect = new Rectangle((int)pos.X, (int)pos.Y, (int)(ZombieDrawTex.Width * (pos.Y) / 500), (int)(ZombieDrawTex.Height * (pos.Y) / 500));
                    sb.Draw(ZombieDrawTex, DrawRect, null, Color.White, MathHelper.ToRadians(Rotation), Vector2.Zero, SpriteEffects.None, ((pos.Y) / 1000));
                    break;
                case "zombiecar":
                    DrawRect = new Rectangle((int)pos.X, (int)pos.Y, (int)(ZombieCarDrawTex.Width * (pos.Y) / 500), (int)(ZombieCarDrawTex.Height * (pos.Y) / 500));
                    sb.Draw(ZombieCarDrawTex, DrawRect, null, Color.White, MathHelper.ToRadians(Rotation), Vector2.Zero, SpriteEffects.None, ((pos.Y) / 1000));
                    break;
                case "zombiecarLeft":
                    DrawRect = new Rectangle((int)pos.X, (int)pos.Y, (int)(ZombieCarLeftDrawTex.Width * (pos.Y) / 500), (int)(ZombieCarLeftDrawTex.Height * (pos.Y) / 500));
                    sb.Draw(ZombieCarLeftDrawTex, DrawRect, null, Color.White, MathHelper.ToRadians(Rotation), Vector2.Zero, SpriteEffects.None, ((pos.Y) / 1000));
                    break;
                case "score":
                    DrawRect = new Rectangle((int)pos.X, (int)pos.Y, (int)(ScoreDrawTex.Width * (pos.Y) / 500), (int)(ScoreDrawTex.Height * (pos.Y) / 500));
                    sb.Draw(ScoreDrawTex, DrawRect, null, Color.White, MathHelper.ToRadians(Rotation), Vector2.Zero, SpriteEffects.None, ((pos.Y) / 1000));
                    break;
            }
        }
        /// <summary>
        /// Resets score, texture, position, rotation, path and turn-back state, so one instance can
        /// be reused. yspeed and rotateleft keep their values from the previous life.
        /// </summary>
        public void Spawn( Vector2 Pos , int ZombieStyle, string newTexStyle = "zombie", int scoreThingy = 100)
        {
            score = scoreThingy;
            textureType = newTexStyle;
            isalive = true;
            pos = Pos;
            Rotation = 0;
            movestyle = ZombieStyle;
            isReturning = false;
        }
        /// <summary>
        /// Draw does not check isalive; KILL also moves the target to (-1000, -1000), far outside
        /// the path coordinates above.
        /// </summary>
        public void KILL()
        {
            pos = new Vector2(-1000, -1000);
            isalive = false;
        }
    }
}
