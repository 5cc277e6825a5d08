/*
 * Builds a random road of 125000 parts and fills it with scenery sprites, traps, enemy markers and
 * zombies. GetNewRoad creates empty parts, narrows the width, adds left and right bends, adds
 * rises and falls, then lays patterns. That order matters: the bend sprites and every pattern read
 * each part's Size, and the trap cursor skips parts that the height pass marked with CanPutTrap
 * false. Widths, bend and height ranges and pattern difficulty all ramp in steps over the first
 * 40000 parts and then hold. Each pattern method writes from a start index and returns how far its
 * caller should advance, and one shared Random drives every choice.
 */
using System;
using System.Linq;
using DeadEnd.RoadEngine;

namespace DeadEnd.RoadGenerator
{
    public static class Generator
    {
        /// <summary>
        /// Created once with no seed, so each run produces different roads.
        /// </summary>
        private static Random random;
        /// <summary>
        /// Each of these ramps is split into 10 steps, so the values change every 4000 parts and
        /// stop changing at part 40000.
        /// </summary>
        private static int maxDifficultySegmentSize;
        private static int maxDifficultySegmentCurve;
        private static int maxDifficultySegmentHeight;
        private static int maxDifficultyPatterns;
        private static int ennemiesStart;
        /// <summary>
        /// Parts per zone. Bends and heights change once per zone, and roads are built from whole
        /// zones.
        /// </summary>
        private static int zoneLength;
        /// <summary>
        /// The row is the current bend state: 0 is straight, and 1 and 2 are the two directions.
        /// Column 0 is taken when no bend appears, and it always leads back to straight; column 1
        /// or 2 is picked at random when a bend does appear. After straight, either direction can
        /// follow. From state 1 both bend columns give 2, and from state 2 both give 1, so a bend
        /// that directly follows another always takes the other direction.
        /// </summary>
        private static int[,] transitions;
        /// <summary>
        /// Slot width for trap rows. The road width divided by this and truncated gives
        /// objectsPerRow; for example, a width of 2 gives 6 slots.
        /// </summary>
        private static float objectWidth;

        static Generator()
        {
            maxDifficultySegmentSize = 40000;
            maxDifficultySegmentCurve = 40000;
            maxDifficultySegmentHeight = 40000;
            maxDifficultyPatterns = 40000;
            ennemiesStart = 4000;
            zoneLength = 250;
            transitions = new int[3, 3] {
                { 0, 1, 2 },
                { 0, 2, 2 },
                { 0, 1, 1 },
            };
            objectWidth = 0.3f;
            random = new Random();
        }

        public static Road GetNewRoad()
        {
            var road = GenerateEmptyRoad(500);
            GenerateSize(road);
            GenerateCurve(road);
            GenerateMountain(road);
            GeneratePatterns(road);


            // Pattern cursors start at part 150, so parts 10 and 50 are still empty at this point.
            road.Parts[50].ObjectOnRoad = GetZombie(0f, 50);
            road.Parts[50].ObjectOnRoad.Speed = 0f;

            // Part 10 still has the starting width of 3, so this zombie stands at x = -1.0, half a
            // unit inside the left edge.
            road.Parts[10].ObjectOnRoad = GetZombie(-road.Parts[10].Size / 2 + 0.5f, 10);
            road.Parts[10].LeftSprite = new Sprite(5, road.Parts[10].Size * 0.65f);

            return road;
        }

        /// <summary>
        /// Two cursors walk the road at the same time. trapPart places traps and enemy spawn
        /// markers, zombiePart places zombie groups, and each stops once it is within 2000 parts of
        /// the end. The margin keeps pattern writes, which can run several hundred parts past the
        /// cursor, inside the array.
        /// </summary>
        public static void GeneratePatterns(Road road)
        {
            // spaceBetweenPatterns is where both cursors begin. spaceBetweenObjects is added after
            // each shaped pattern and after each whole block.
            int spaceBetweenPatterns = 150;
            int spaceBetweenObjects = 50;
            int maxDifficulty = 10;

            int trapPart = spaceBetweenPatterns;
            int trapDifficulty = 0;

            int zombiePart = spaceBetweenPatterns;
            int zombieDifficulty = 0;

            // This grows only by the spans and gaps added after each batch of markers, starting
            // from 0 rather than from trapPart. Markers are therefore added at every check until
            // that sum passes trapPart.
            int enemiesIndex = 0;

            // The loop goes on while either cursor still has room. Once trapPart is past its limit,
            // the trap branch below does nothing and only zombiePart advances.
            while (trapPart <= road.Parts.Length - 2000 ||
                zombiePart <= road.Parts.Length - 2000)
            {
                // A part under a steep descent refuses traps, so trapPart steps by one until it
                // leaves that stretch. This also holds up the enemy markers tied to trapPart.
                if (road.Parts[trapPart].CanPutTrap)
                {
                    if (trapPart <= road.Parts.Length - 2000)
                    {
                        // Difficulty is the cursor divided by 4000. For example, trapPart 12000
                        // gives 3, and from 40000 on the cap of 10 applies.
                        trapDifficulty = trapPart / (maxDifficultyPatterns / maxDifficulty);//increase difficulty according to trapPart
                        trapDifficulty = Math.Min(trapDifficulty, maxDifficulty);//cap it to max difficulty

                        if (trapPart >= ennemiesStart && trapPart >= enemiesIndex)
                        {
                            enemiesIndex += AddEnnemies(road, trapPart, trapDifficulty);
                            // Gap after the markers: 500 to 1399 at difficulty 1, narrowing until,
                            // at difficulty 10, Next(500, 500) returns 500.
                            enemiesIndex += random.Next(500, 1500 - 100 * trapDifficulty);
                        }
                        
                        // A block is 0 to 4 shaped patterns followed by 0 to 4 scattered ones; a
                        // draw of 0 leaves that half empty.
                        var patternsCount1 = random.Next(0, 5);
                        // Types 0 to 4 map one to one to the five shaped trap patterns, and each
                        // pattern after the first draws a new type.
                        var patternType = random.Next(0, 5);

                        for (int number1 = 0; number1 < patternsCount1; number1++)
                        {
                            // Difficulty is worked out again from the cursor each time, since
                            // every pattern moves trapPart forward.
                            trapDifficulty = trapPart / (maxDifficultyPatterns / maxDifficulty);//increase difficulty according to trapPart
                            trapDifficulty = Math.Min(trapDifficulty, maxDifficulty);//cap it to max difficulty

                            if (trapPart >= ennemiesStart && trapPart >= enemiesIndex)
                            {
                                enemiesIndex += AddEnnemies(road, trapPart, trapDifficulty);
                                enemiesIndex += random.Next(500, 1500 - 100 * trapDifficulty);
                            }

                            switch (patternType)
                            {
                                case 0: trapPart += PatternWall(road, trapPart, trapDifficulty);
                                    break;
                                case 1: trapPart += PatternAntiWall(road, trapPart, trapDifficulty);
                                    break;
                                case 2: trapPart += PatternLeftColumn(road, trapPart, trapDifficulty);
                                    break;
                                case 3: trapPart += PatternRightColumn(road, trapPart, trapDifficulty);
                                    break;
                                case 4: trapPart += PatternDoubleColumn(road, trapPart, trapDifficulty);
                                    break;
                            }
                            patternType = random.Next(0, 5);
                            trapPart += spaceBetweenObjects;
                        }

                        var patternsCount2 = random.Next(0, 5);

                        for (int number2 = 0; number2 < patternsCount2; number2++)
                        {
                            trapDifficulty = trapPart / (maxDifficultyPatterns / maxDifficulty);//increase difficulty according to trapPart
                            trapDifficulty = Math.Min(trapDifficulty, maxDifficulty);//cap it to max difficulty

                            if (trapPart >= ennemiesStart && trapPart >= enemiesIndex)
                            {
                                enemiesIndex += AddEnnemies(road, trapPart, trapDifficulty);
                                enemiesIndex += random.Next(500, 1500 - 100 * trapDifficulty);
                            }

                            // Scatters are chained back to back, each starting where the previous
                            // span ends.
                            trapPart += PatternFullyRandom(road, trapPart, trapDifficulty);
                        }

                        trapPart += spaceBetweenObjects;
                    }
                }
                else
                {
                    // The empty else that follows holds trapPart still once it has passed its
                    // limit.
                    trapPart++;
                }

                // The zombie cursor does not check CanPutTrap, so zombie groups also land on parts
                // that refuse traps.
                if (zombiePart <= road.Parts.Length - 2000)
                {
                    zombieDifficulty = zombiePart / (maxDifficultyPatterns / maxDifficulty);//increase difficulty according to zombiePart
                    zombieDifficulty = Math.Min(zombieDifficulty, maxDifficulty);//cap it to max difficulty

                    var patternsCount1 = random.Next(0, 5);
                    // Only the first group of a block draws from the three zombie shapes. Later
                    // draws use 0 to 4, and 3 or 4 match no case, so that pass places nothing but
                    // still adds spaceBetweenObjects to zombiePart.
                    var patternType = random.Next(0, 3);

                    for (int number1 = 0; number1 < patternsCount1; number1++)
                    {
                        zombieDifficulty = zombiePart / (maxDifficultyPatterns / maxDifficulty);//increase difficulty according to zombiePart
                        zombieDifficulty = Math.Min(zombieDifficulty, maxDifficulty);//cap it to max difficulty

                        switch (patternType)
                        {
                            case 0: zombiePart += ZombiePack(road, zombiePart, zombieDifficulty);
                                break;
                            case 1: zombiePart += ZombieColumn(road, zombiePart, zombieDifficulty);
                                break;
                            case 2: zombiePart += ZombieWave(road, zombiePart, zombieDifficulty);
                                break;
                        }
                        patternType = random.Next(0, 5);
                        zombiePart += spaceBetweenObjects;
                    }

                    var patternsCount2 = random.Next(0, 5);

                    for (int number2 = 0; number2 < patternsCount2; number2++)
                    {
                        zombieDifficulty = zombiePart / (maxDifficultyPatterns / maxDifficulty);//increase difficulty according to zombiePart
                        zombieDifficulty = Math.Min(zombieDifficulty, maxDifficulty);//cap it to max difficulty
            
                        zombiePart += ZombieRandom(road, zombiePart, zombieDifficulty);
                    }

                    zombiePart += spaceBetweenObjects;
                }
            }
        }

        /// <summary>
        /// Writes markers from part onward and returns how far past part they reach. The single
        /// marker of case 1 therefore returns 0.
        /// </summary>
        private static int AddEnnemies(Road road, int part, int difficulty)
        {
            // Case 1 puts one marker holding the whole count of helicopters. Case 0 spreads d
            // markers 50 to 199 parts apart, each 0, which Engine spawns as one Hummer; the gap
            // narrows by 15 per difficulty level.
            var chance = random.Next(0, 2);
            var markerPart = part;

            if (chance == 1)
            {
                // d is 1 for difficulty 1 to 5, 1 or 2 for 6 to 8, and 1 to 3 for 9 and 10,
                // because 0.34 times difficulty is truncated before it becomes Next's exclusive
                // bound.
                var d = random.Next(1, 1 + (int)(0.34f * difficulty));
                road.Parts[markerPart].EnnemiesToPop = d;
            }
            else if (chance == 0)
            {
                var d = random.Next(1, 1 + (int)(0.34f * difficulty));
                // Gap between markers: 50 to 184 at difficulty 1, shrinking to exactly 50 at
                // difficulty 10.
                var space = random.Next(50, 200 - 15 * difficulty);

                for (int i = 0; i < d; i++)
                {
                    // Each marker is written before markerPart moves on, so the returned span ends
                    // one gap past the last marker.
                    road.Parts[markerPart].EnnemiesToPop = 0;
                    markerPart += space;
                    space = random.Next(50, 200 - 15 * difficulty);
                }
            }

            return markerPart - part;
        }

        /// <summary>
        /// Clears parts startSegment through startSegment + 599 and refills them, so at least 600
        /// parts must follow startSegment. counter cycles 0, 1, 2: at 0 and 1 a zombie is placed,
        /// and at 2 it resets to -1 and the part stays empty, which fills two parts in three. With
        /// GoldenTape set, every part gets a zombie.
        /// </summary>
        public static void TapeZombies(Road road, int startSegment)
        {
            var count = 600;
            int counter = -1;

            for (int i = 0; i < count; i++)
            {
                counter++;
                road.Parts[i + startSegment].ObjectOnRoad = null;

                if (counter < 2 || MissionManager.GoldenTape)
                {
                    // z is uniform over the full width, from -Size/2 up to just under Size/2.
                    float z = (float)random.NextDouble() * road.Parts[i + startSegment].Size - road.Parts[i + startSegment].Size / 2;
                    road.Parts[i + startSegment].ObjectOnRoad = GetZombie(z, i + startSegment);
                }
                else
                {
                    counter = -1;
                }
            }
        }

        /// <summary>
        /// The first constructor value is five times the part index, as it is for traps. Side is
        /// cast from a random 0, 1 or 2.
        /// </summary>
        private static ObjectOnRoad GetZombie(float posX, int previousSegment)
        {
            float fat = 0.1f;
            var obj = new ObjectOnRoad(previousSegment * 5, -0.035f, posX, previousSegment, ObjectOnRoadType.Zombie1, (CarTexSide)random.Next(0, 3), false, false);

            // A NextDouble of 0.1 or less, about one zombie in ten, makes a FatZombie1 with Side
            // set to Back.
            if (random.NextDouble() <= fat)
            {
                obj.Type = ObjectOnRoadType.FatZombie1;
                obj.Side = CarTexSide.Back;
            }

            return obj;
        }

        /// <summary>
        /// Scatters 1 to 14 zombies across the width. Only the gap after the first zombie depends
        /// on difficulty: 50 to 199 parts at 0 and 0 to 49 at 10. Later gaps are 0 to 49, and a gap
        /// of 0 writes to the same part again, replacing the zombie just placed. The returned span
        /// includes the gap after the last zombie.
        /// </summary>
        private static int ZombieRandom(Road road, int startingPart, int difficulty)
        {
            var objectsCount = random.Next(1, 15);
            var space = random.Next(50 - 5 * difficulty, 200 - 15 * difficulty);
            var part = startingPart;

            for (int i = 0; i < objectsCount; i++)
            {
                road.Parts[part].ObjectOnRoad = GetZombie(road.Parts[part].Size * (float)random.NextDouble() - road.Parts[part].Size / 2, part);
                part += space;
                space = random.Next(0, 50);
            }

            return part - startingPart;
        }

        /// <summary>
        /// Places 1 + Next(0, difficulty) zombies, 10 to 19 parts apart. That gives 1 zombie at
        /// difficulty 0 or 1, and up to difficulty zombies at higher levels. The base x lies in the
        /// middle 80% of the width, and each zombie is offset from it by 0.3 times the sine of step
        /// * i.
        /// </summary>
        private static int ZombieWave(Road road, int startingPart, int difficulty)
        {
            var start = road.Parts[startingPart].Size * 0.8f * (float)random.NextDouble() - road.Parts[startingPart].Size * 0.8f / 2;
            var width = 0.3f;
            var objectsCount = 1 + random.Next(0, difficulty);
            var step = 6.2831855f / objectsCount;
            var part = startingPart;

            for (int i = 0; i < objectsCount; i++)
            {
                road.Parts[part].ObjectOnRoad = GetZombie(start + (float)(Math.Sin(step * i) * width), part);
                part += random.Next(10, 20);
            }

            return part - startingPart;
        }

        /// <summary>
        /// Runs a line of zombies from a random start x toward a random end x, 2 to 9 parts apart.
        /// x moves by (end - start) / count each time, so the last zombie stops one step short of
        /// end. For example, with start -1, end 1 and 4 zombies, they stand at -1, -0.5, 0 and 0.5.
        /// </summary>
        private static int ZombieColumn(Road road, int startingPart, int difficulty)
        {
            var start = road.Parts[startingPart].Size * (float)random.NextDouble() - road.Parts[startingPart].Size / 2;
            var end = road.Parts[startingPart].Size * (float)random.NextDouble() - road.Parts[startingPart].Size / 2;
            var objectsCount = 1 + random.Next(0, difficulty);
            var distance = (end - start) / objectsCount;
            var part = startingPart;

            for (int i = 0; i < objectsCount; i++)
            {
                road.Parts[part].ObjectOnRoad = GetZombie(start, part);
                part += random.Next(2, 10);
                start += distance;
            }

            return part - startingPart;
        }

        /// <summary>
        /// packSize is 20% to 100% of the width. The pack's center is kept far enough from the
        /// edges that every x stays within plus or minus Size/2. Example at width 3 with packSize
        /// 1.2: the center falls between -0.9 and 0.9, and each zombie lands within 0.6 of it.
        /// </summary>
        private static int ZombiePack(Road road, int startingPart, int difficulty)
        {
            var packSize = road.Parts[startingPart].Size * 0.2f + road.Parts[startingPart].Size * (0.8f * (float)random.NextDouble());
            var packCenterPoint = (road.Parts[startingPart].Size - packSize) * (float)random.NextDouble() - (road.Parts[startingPart].Size - packSize) / 2;
            var objectsCount = 1 + random.Next(0, difficulty);
            var part = startingPart;

            for (int i = 0; i < objectsCount; i++)
            {
                road.Parts[part].ObjectOnRoad = GetZombie(packCenterPoint + packSize * (float)random.NextDouble() - packSize / 2, part);
                part += random.Next(2, 10);
            }

            return part - startingPart;
        }

        /// <summary>
        /// The same scatter as ZombieRandom, but with traps. On a part that refuses traps the loop
        /// still counts the object yet neither places it nor moves part on, so fewer traps are
        /// placed after it.
        /// </summary>
        private static int PatternFullyRandom(Road road, int startingPart, int difficulty)
        {
            var objectsCount = random.Next(1, 15);
            var space = random.Next(50 - 5 * difficulty, 200 - 15 * difficulty);
            var part = startingPart;

            for (int i = 0; i < objectsCount; i++)
            {
                // If the first part reached refuses traps, part never moves and the method returns
                // 0.
                if (road.Parts[part].CanPutTrap)
                {
                    road.Parts[part].ObjectOnRoad
                        = new ObjectOnRoad(part * 5, 0f,
                            road.Parts[part].Size * (float)random.NextDouble() - road.Parts[part].Size / 2,
                            part, ObjectOnRoadType.Traps1, (CarTexSide)random.Next(0, 3),
                            false, false);

                    part += space;
                    space = random.Next(0, 50);
                }
            }

            return part - startingPart;
        }

        /// <summary>
        /// Lays 10 traps on parts startingPart, +10, and so on up to +90. The line starts half a
        /// slot inside the right edge and steps left by columnLength / 10, so it covers nine tenths
        /// of columnLength. columnLength is 30% of the width at difficulty 0, and from 30% up to
        /// about 63% at difficulty 10.
        /// </summary>
        private static int PatternRightColumn(Road road, int startingPart, int difficulty)
        {
            var partSize = road.Parts[startingPart].Size;
            var objectsPerRow = (int)(partSize / objectWidth);
            var columnLength = (0.3f + 0.03333f * difficulty * (float)random.NextDouble()) * partSize;
            var columnSpace = 10;
            var columnDistance = columnLength / columnSpace;
            var partDistance = 10;
            var x = partSize / 2 - objectWidth / 2;

            for (int i = 0; i < columnSpace; i++)
            {
                road.Parts[startingPart + i * partDistance].ObjectOnRoad
                    = new ObjectOnRoad((startingPart + i * partDistance) * 5, 0f, x,
                        startingPart + i * partDistance, ObjectOnRoadType.Traps1, CarTexSide.TurningLeft,
                        false, false);

                x -= columnDistance;

                if (i == columnSpace - 1)
                {
                    // difficulty >= Next(1, 10) holds with chance difficulty / 9: never at 0, one
                    // in three at 3, and always from 9 up.
                    if (difficulty >= random.Next(1, 10))
                    {
                        road.Parts[startingPart + i * partDistance].ObjectOnRoad.Side = CarTexSide.TurningRight;
                    }
                }
            }

            // The span comes from the road width, not from the ten traps: a width of 2 gives 6 *
            // 10 = 60.
            return objectsPerRow * partDistance;
        }

        /// <summary>
        /// Builds two converging lines of 10 traps. One starts at the left edge and moves right by
        /// columnStart / 10; the other sits on the next part of each row, starts at the right edge
        /// and moves left by space2 / 10. columnStart, columnLength and space2 add up to the width,
        /// so the space between the lines tapers toward columnLength.
        /// </summary>
        private static int PatternDoubleColumn(Road road, int startingPart, int difficulty)
        {
            var partSize = road.Parts[startingPart].Size;
            var objectsPerRow = (int)(partSize / objectWidth);
            // 30% to 60% of the width at difficulty 0, and 30% to 50% at difficulty 10.
            var columnLength = 0.3f + 0.3f * (1f - difficulty * 0.03333f) * (float)random.NextDouble();
            columnLength *= partSize;
            var columnSpace = 10;
            var partDistance = 10;
            // Keeps columnStart plus columnLength within 90% of the width, with columnStart at
            // least 10% of it.
            var columnStart = 0.1f * partSize + (partSize * 0.8f - columnLength) * (float)random.NextDouble();
            var columnDistance = columnStart / columnSpace;
            var x = -partSize / 2 + objectWidth / 2;

            for (int i = 0; i < columnSpace; i++)
            {
                road.Parts[startingPart + i * partDistance].ObjectOnRoad
                    = new ObjectOnRoad((startingPart + i * partDistance) * 5, 0f, x,
                        startingPart + i * partDistance, ObjectOnRoadType.Traps1, CarTexSide.TurningLeft,
                        false, false);

                x += columnDistance;
                if (i == columnSpace - 1)
                {
                    if (difficulty >= random.Next(1, 10))
                    {
                        road.Parts[startingPart + i * partDistance].ObjectOnRoad.Side = CarTexSide.TurningRight;
                    }
                }
            }

            var space2 = partSize - columnLength - columnStart;
            var columnDistance2 = space2 / columnSpace;
            var x2 = partSize / 2 - objectWidth / 2;

            for (int i = 0; i < columnSpace; i++)
            {
                // The one-part offset keeps the second line from overwriting the first on the same
                // rows.
                road.Parts[startingPart + i * partDistance + 1].ObjectOnRoad
                    = new ObjectOnRoad((startingPart + i * partDistance + 1) * 5, 0f, x2,
                        startingPart + i * partDistance + 1, ObjectOnRoadType.Traps1, CarTexSide.TurningLeft,
                        false, false);

                x2 -= columnDistance2;
                if (i == columnSpace - 1)
                {
                    if (difficulty >= random.Next(1, 10))
                    {
                        road.Parts[startingPart + i * partDistance + 1].ObjectOnRoad.Side = CarTexSide.TurningRight;
                    }
                }
            }

            // One more than the span of the single columns, to cover the +1 offset of the second
            // line.
            return objectsPerRow * partDistance + 1;
        }

        /// <summary>
        /// Mirror of PatternRightColumn: the line starts half a slot inside the left edge and steps
        /// right.
        /// </summary>
        private static int PatternLeftColumn(Road road, int startingPart, int difficulty)
        {
            var partSize = road.Parts[startingPart].Size;
            var objectsPerRow = (int)(partSize / objectWidth);
            var columnLength = (0.3f + 0.03333f * difficulty * (float)random.NextDouble()) * partSize;
            var columnSpace = 10;
            var columnDistance = columnLength / columnSpace;
            var partDistance = 10;
            var x = -partSize / 2 + objectWidth / 2;

            for (int i = 0; i < columnSpace; i++)
            {
                road.Parts[startingPart + i * partDistance].ObjectOnRoad
                    = new ObjectOnRoad((startingPart + i * partDistance) * 5, 0f, x,
                        startingPart + i * partDistance, ObjectOnRoadType.Traps1, CarTexSide.TurningLeft,
                        false, false);

                x += columnDistance;

                if (i == columnSpace - 1)
                {
                    if (difficulty >= random.Next(1, 10))
                    {
                        road.Parts[startingPart + i * partDistance].ObjectOnRoad.Side = CarTexSide.TurningRight;
                    }
                }
            }

            return objectsPerRow * partDistance;
        }

        /// <summary>
        /// Places a block of randomCount traps (half the slots rounded down, at least 1) starting
        /// at slot backStart. The rest of the row stays open, apart from at most one extra trap on
        /// each side. Slot i goes on part startingPart + i, so the row is staggered one part per
        /// slot. backX advances one slot on every pass, whether or not a trap is placed.
        /// </summary>
        private static int PatternAntiWall(Road road, int startingPart, int difficulty)
        {
            var partSize = road.Parts[startingPart].Size;
            var objectsPerRow = (int)(partSize / objectWidth);
            var randomCount = Math.Max(1, objectsPerRow / 2);
            // The row is centered by splitting the leftover width. Example at width 2: 6 slots, 3
            // in the block, 0.2 left over, first x -0.75. With backStart 3, the block stands at
            // 0.15, 0.45 and 0.75 on parts +3 to +5.
            float backX = -partSize / 2 + objectWidth / 2 + ((partSize - objectsPerRow * objectWidth) / 2);
            var backStart = random.Next(0, objectsPerRow - randomCount + 1);
            var leftSideExtra = -1;
            var rightSideExtra = -1;

            // An extra needs more than 2 free slots on its side and is picked so that at least one
            // empty slot separates it from the block. The left one comes from 0 to backStart - 2;
            // the right one comes from two past the block's last slot up to objectsPerRow.
            if (backStart > 2)
            {
                leftSideExtra = random.Next(0, backStart - 1);
            }
            float leftSideExtraX = backX + leftSideExtra * objectWidth;

            if (objectsPerRow - (backStart + randomCount) > 2)
            {
                rightSideExtra = random.Next(backStart + randomCount + 1, objectsPerRow + 1);
            }
            float rightSideExtraX = backX + rightSideExtra * objectWidth;

            for (int i = 0; i <= objectsPerRow; i++)
            {
                if (i >= backStart && i < backStart + randomCount)
                {
                    road.Parts[startingPart + i].ObjectOnRoad
                        = new ObjectOnRoad((startingPart + i) * 5, 0f, backX,
                            startingPart + i, ObjectOnRoadType.Traps1, CarTexSide.Back,
                            false, false);
                    backX += objectWidth;
                    // The block's first and last traps may change Side to TurningRight on the same
                    // difficulty / 9 chance.
                    if (i == backStart)
                    {
                        if (difficulty >= random.Next(1, 10))
                        {
                            road.Parts[startingPart + i].ObjectOnRoad.Side = CarTexSide.TurningRight;
                        }
                    }
                    else if (i == backStart + randomCount - 1)
                    {
                        if (difficulty >= random.Next(1, 10))
                        {
                            road.Parts[startingPart + i].ObjectOnRoad.Side = CarTexSide.TurningRight;
                        }
                    }
                }
                else
                {
                    backX += objectWidth;
                }
            }

            // Each extra is also placed only on that chance, and it gets a random Side.
            if (leftSideExtra != -1)
            {
                if (difficulty >= random.Next(1, 10))
                {
                    road.Parts[startingPart + leftSideExtra].ObjectOnRoad
                        = new ObjectOnRoad((startingPart + leftSideExtra) * 5, 0f, leftSideExtraX,
                            startingPart + leftSideExtra, ObjectOnRoadType.Traps1,
                            (CarTexSide)random.Next(0, 3), false, false);
                }
            }

            if (rightSideExtra != -1)
            {
                if (difficulty >= random.Next(1, 10))
                {
                    road.Parts[startingPart + rightSideExtra].ObjectOnRoad
                        = new ObjectOnRoad((startingPart + rightSideExtra) * 5, 0f, rightSideExtraX,
                            startingPart + rightSideExtra, ObjectOnRoadType.Traps1,
                            (CarTexSide)random.Next(0, 3), false, false);
                }
            }

            return objectsPerRow;
        }

        /// <summary>
        /// The inverse of PatternAntiWall. Every slot gets a trap except a gap of randomCount slots
        /// starting at patternStart, and one trap may be put back inside the gap.
        /// </summary>
        private static int PatternWall(Road road, int startingPart, int difficulty)
        {
            var partSize = road.Parts[startingPart].Size;
            var objectsPerRow = (int)(partSize / objectWidth);
            var randomCount = Math.Max(1, objectsPerRow / 2);
            float leftX = -partSize / 2 + objectWidth / 2 + ((partSize - objectsPerRow * objectWidth) / 2);
            var patternStart = random.Next(0, objectsPerRow - randomCount + 1);
            var randomIndex = -1;

            if (randomCount > 2)
            {
                // randomIndex runs from patternStart + 1 to patternStart + randomCount - 2, so it
                // never lands on the gap's edge slots. With randomCount 1 or 2 no slot qualifies.
                // At width 2, randomCount is 3, so randomIndex is always the gap's middle slot.
                randomIndex = random.Next(patternStart + 1, patternStart + randomCount - 1);
            }
            float randomX = leftX + randomIndex * objectWidth;

            for (int i = 0; i <= objectsPerRow; i++)
            {
                if (i != patternStart)
                {
                    road.Parts[startingPart + i].ObjectOnRoad
                        = new ObjectOnRoad((startingPart + i) * 5, 0f, leftX,
                            startingPart + i, ObjectOnRoadType.Traps1, CarTexSide.Back,
                            false, false);
                    leftX += objectWidth;
                    // The traps just left and right of the gap may turn on the difficulty / 9
                    // chance.
                    if (i + 1 == patternStart)
                    {
                        if (difficulty >= random.Next(1, 10))
                        {
                            road.Parts[startingPart + i].ObjectOnRoad.Side = CarTexSide.TurningRight;
                        }
                    }
                    else if (i - randomCount == patternStart)
                    {
                        if (difficulty >= random.Next(1, 10))
                        {
                            road.Parts[startingPart + i].ObjectOnRoad.Side = CarTexSide.TurningRight;
                        }
                    }
                }
                else
                {
                    // x skips the whole gap, and i lands on the gap's last slot, so the loop's
                    // increment resumes just after it.
                    leftX += objectWidth * randomCount;
                    i += randomCount - 1;
                }
            }

            if (randomIndex != -1)
            {
                if (difficulty >= random.Next(1, 10))
                {
                    road.Parts[startingPart + randomIndex].ObjectOnRoad
                        = new ObjectOnRoad((startingPart + randomIndex) * 5, 0f, randomX,
                            startingPart + randomIndex, ObjectOnRoadType.Traps1,
                            (CarTexSide)random.Next(0, 3), false, false);
                }
            }

            return objectsPerRow;
        }

        /// <summary>
        /// Allocates zoneCount whole zones and gives every part the same starting values, which the
        /// later passes overwrite.
        /// </summary>
        static Road GenerateEmptyRoad(int zoneCount)
        {
            var road = new Road(zoneCount * zoneLength);

            for (int i = 0; i < road.Parts.Length; i++)
            {
                road.Parts[i] = new RoadPart(0f, 0f, 1f, 0, null, null);
            }

            return road;
        }
        /// <summary>
        /// Narrows the road from width 3 to 0.7 in 10 equal steps of 0.23. A step starts at every
        /// multiple of 4000 from 4000 to 40000 and spreads its change over 250 parts, 0.00092 per
        /// part. Parts between steps keep the current width, and after the tenth step the width
        /// stays at about 0.7.
        /// </summary>
        static void GenerateSize(Road road)
        {
            var maxSize = 3f;
            var minSize = 0.7f;
            var zonesToReach = 10;
            var partsBeforeSizeChange = maxDifficultySegmentSize / zonesToReach;
            var newSize = (maxSize - minSize) / zonesToReach;
            var currentSize = maxSize;
            var zonesReached = 0;
            var sizeBracket = newSize / zoneLength;

            for (int i = 0; i < road.Parts.Length; i++)
            {
                if (i != 0 && i % partsBeforeSizeChange == 0 && zonesReached < zonesToReach)
                {
                    for (int offset = 0; offset < zoneLength; offset++)
                    {
                        currentSize -= sizeBracket;
                        road.Parts[i + offset].Size = currentSize;

                        // Edge sprites go every 25 parts of a narrowing stretch, 0.55 of the width
                        // out on each side.
                        if (offset % 25 == 0)
                        {
                            road.Parts[i + offset].LeftSprite = new Sprite(4, -0.55f * currentSize);
                            road.Parts[i + offset].RightSprite = new Sprite(4, 0.55f * currentSize);
                        }
                    }
                    // i now points just past the stretch. The line below sets that part, and the
                    // loop's increment moves on, so no part is narrowed twice.
                    i += zoneLength;
                    zonesReached++;
                }
                road.Parts[i].Size = currentSize;
            }
        }
        /// <summary>
        /// Gives each 250-part zone a bend eased in with a sine and stores the running total in
        /// Curve. A part's value is therefore the sum of all earlier bends plus the eased share of
        /// its own zone's bend.
        /// </summary>
        static void GenerateCurve(Road road)
        {
            //we choose our minimums and maximums
            var minimumCurve = 0f;
            var maximumCurve = 200f;

            var minimumCurveGoal = 500f;
            var maximumCurveGoal = 1000f;

            var curveAppearanceChance = 0.5f;
            var curveAppearanceChanceGoal = 0.8f;

            //that's where we store the current bend
            var currentCurve = 0f;

            //useful to change the curve toward a direct or two other curve ways
            var curveState = 0;

            //how many zones are we in?
            var zone = 0;

            //how much zones do we have?
            var zonesCount = road.Parts.Length / zoneLength;

            //our forced difficulty variables
            var forcedSegmentCount = 10;
            // The ramp raises the bend range in 10 steps: the minimum by 50, the maximum by 80 and
            // the bend chance by 0.03 each time, ending at 500 to 1000 and 0.8.
            var minCurveGap = (minimumCurveGoal - minimumCurve) / forcedSegmentCount;
            var maxCurveGap = (maximumCurveGoal - maximumCurve) / forcedSegmentCount;
            var curveAppearanceChanceGap = (curveAppearanceChanceGoal - curveAppearanceChance) / forcedSegmentCount;
            // Each step covers 4000 parts. Because that is a multiple of 250, a step lands on a
            // zone's last part and takes effect from the state choice at the end of that zone.
            var segmentsApart = maxDifficultySegmentCurve / forcedSegmentCount;

            for (; zone < zonesCount; zone++)
            {
                var actualCurve = 0f;

                // State 0 adds nothing, state 1 adds a negative bend and state 2 a positive one,
                // each sized between the current minimum and maximum.
                switch (curveState)
                {
                    case 0: actualCurve = 0; break;
                    case 1: actualCurve = -(minimumCurve + (maximumCurve - minimumCurve) * +(float)random.NextDouble()); break;
                    case 2: actualCurve = +(minimumCurve + (maximumCurve - minimumCurve) * +(float)random.NextDouble()); break;
                }

                // The last two zones bend by minus the value reached at the end of the previous
                // zone, which brings Curve back to about 0.
                if (zone == zonesCount - 2 || zone == zonesCount - 1)
                {
                    actualCurve = -road.Parts[zone * zoneLength - 1].Curve;
                }

                for (int i = 0; i < zoneLength; i++)
                {
                    //its a magic formula that gives the best curve foreach segment
                    double z = 1 + Math.Sin((float)i / zoneLength * Math.PI - Math.PI / 2);

                    // z runs from 0 at the zone's first part, through 1 at part 125, to almost 2
                    // at its last part, so Curve eases from currentCurve to nearly currentCurve +
                    // actualCurve. Example: with currentCurve 100 and actualCurve -200, part 125
                    // gets 0.
                    road.Parts[zone * zoneLength + i].Curve = (float)(currentCurve + actualCurve / 2 * z);

                    // A sprite every 25 parts marks a bend: id 2 on the left in state 1 and id 1
                    // on the right in state 2, 0.55 of the width out. This is why widths must
                    // already be set.
                    if (curveState == 1 && i % 25 == 0)
                    {
                        road.Parts[zone * zoneLength + i].LeftSprite = new Sprite(2, -0.55f * road.Parts[zone * zoneLength + i].Size);
                    }
                    else if (curveState == 2 && i % 25 == 0)
                    {
                        road.Parts[zone * zoneLength + i].RightSprite = new Sprite(1, 0.55f * road.Parts[zone * zoneLength + i].Size);
                    }

                    if (forcedSegmentCount > 0 && (zone * zoneLength + i + 1) % segmentsApart == 0)
                    {
                        forcedSegmentCount--;
                        minimumCurve += minCurveGap;
                        maximumCurve += maxCurveGap;
                        curveAppearanceChance += curveAppearanceChanceGap;
                    }
                }

                // currentCurve carries the full bend into the next zone, where the easing starts
                // from it.
                currentCurve += actualCurve;

                // Math.Round of a NextDouble value gives 0 or 1, which picks column 1 or 2 of
                // transitions.
                if (random.NextDouble() < curveAppearanceChance)
                {
                    curveState = transitions[curveState, 1 + (int)Math.Round(random.NextDouble())];
                }
                else
                {
                    curveState = transitions[curveState, 0];
                }
            }

        }
        /// <summary>
        /// Applies the same zone-by-zone easing as GenerateCurve to Height. State 1 adds positive
        /// Height and state 2 negative, the opposite signs to GenerateCurve. The range starts at
        /// 400 to 1000 and ramps in 10 steps of 60 and 90 up to 1000 to 1900, while the bend chance
        /// goes from 0.5 to 0.8.
        /// </summary>
        static void GenerateMountain(Road road)
        {
            //we choose our minimums and maximums
            var minimumCurve = 400f;
            var maximumCurve = 1000f;

            var minimumCurveGoal = 1000f;
            var maximumCurveGoal = 1900f;

            var curveAppearanceChance = 0.5f;
            var curveAppearanceChanceGoal = 0.8f;

            //that's where we store the current bend
            var currentCurve = 0f;

            //useful to change the curve toward a direct or two other curve ways
            var curveState = 0;

            //how many zones are we in?
            var zone = 0;

            //how much zones do we have?
            var zonesCount = road.Parts.Length / zoneLength;

            //our forced difficulty variables
            var forcedSegmentCount = 10;
            var minCurveGap = (minimumCurveGoal - minimumCurve) / forcedSegmentCount;
            var maxCurveGap = (maximumCurveGoal - maximumCurve) / forcedSegmentCount;
            var curveAppearanceChanceGap = (curveAppearanceChanceGoal - curveAppearanceChance) / forcedSegmentCount;
            var segmentsApart = maxDifficultySegmentHeight / forcedSegmentCount;

            for (; zone < zonesCount; zone++)
            {
                var actualCurve = 0f;

                switch (curveState)
                {
                    case 0: actualCurve = 0; break;
                    case 2: actualCurve = -(minimumCurve + (maximumCurve - minimumCurve) * +(float)random.NextDouble()); break;
                    case 1: actualCurve = +(minimumCurve + (maximumCurve - minimumCurve) * +(float)random.NextDouble()); break;
                }

                if (zone == zonesCount - 2 || zone == zonesCount - 1)
                {
                    // The last two zones move by minus the height reached so far, bringing Height
                    // back to about 0.
                    actualCurve = -road.Parts[zone * zoneLength - 1].Height;
                }

                for (int i = 0; i < zoneLength; i++)
                {
                    //its a magic formula that gives the best curve foreach segment
                    double z = 1 + Math.Sin((float)i / zoneLength * Math.PI - Math.PI / 2);

                    road.Parts[zone * zoneLength + i].Height = (float)(currentCurve + actualCurve / 2 * z);

                    // Every negative bend is at least 400, so each state-2 zone marks all 250 of
                    // its parts as refusing traps. A levelling zone does too when its change is
                    // below -200.
                    if (actualCurve < -200)
                    {
                        road.Parts[zone * zoneLength + i].CanPutTrap = false;
                    }

                    if (forcedSegmentCount > 0 && (zone * zoneLength + i + 1) % segmentsApart == 0)
                    {
                        forcedSegmentCount--;
                        minimumCurve += minCurveGap;
                        maximumCurve += maxCurveGap;
                        curveAppearanceChance += curveAppearanceChanceGap;
                    }
                }

                currentCurve += actualCurve;

                if (random.NextDouble() < curveAppearanceChance)
                {
                    curveState = transitions[curveState, 1 + (int)Math.Round(random.NextDouble())];
                }
                else
                {
                    curveState = transitions[curveState, 0];
                }
            }

        }
    }
}
