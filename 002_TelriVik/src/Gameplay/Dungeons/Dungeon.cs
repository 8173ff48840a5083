/*
 * Builds a random layout of rooms and doors on a fixed-size tile grid, then flattens it into one
 * map of logical tiles. The constructor reads the layout configuration and seeds Unity's global
 * random generator when the seed is positive. It then runs Generate, which centres a first room
 * and keeps attaching new rooms flush against a side of a randomly chosen placed room. Each
 * attachment cuts a pair of facing doors through the two touching walls. Rooms are kept both in a
 * list and in a per-cell grid, so a door position can be traced back to the rooms that own it.
 * CreateTilesMap then copies every room's tiles into the dungeon map, and SetUpPositions must be
 * called after construction to pick the start room and mark the stairs.
 */
using System.Collections.Generic;
using Extensions;
using UnityEngine;
using ScriptableObjects.Gameplay.Dungeons;
using Gameplay.Dungeons.Enums;

namespace Gameplay.Dungeons
{
    public class Dungeon
    {
        private int _width;                
        private int _height;
            
        /// <summary>
        /// Every placed room in placement order; index 0 is the centred first room when it fits,
        /// which SetUpPositions relies on.
        /// </summary>
        private List<DungeonRoom> _rooms = new List<DungeonRoom>();
        /// <summary>
        /// Dungeon-wide map indexed [x, y], built only by CreateTilesMap at the end of the
        /// constructor.
        /// </summary>
        private Enums.ELogicalTiles[,] _tiles;        
        /// <summary>
        /// Tiles kept between a door and the ends of the wall span two rooms share;
        /// FindRoomAttachment doubles it when sliding a new room so that span is wide enough for a
        /// door.
        /// </summary>
        private int _doorPadding;
        /// <summary>
        /// For each dungeon cell, up to four slots naming the rooms registered there, filled front
        /// to back by AddRoom; AddDoor reads it to turn an absolute door position into room-local
        /// coordinates.
        /// </summary>
        private DungeonRoom[,][] _roomGrid;
        
        /// <summary>
        /// Caps on room count and on single-room area; config values of zero or less fall back to
        /// limits derived in the constructor.
        /// </summary>
        private int _maxRooms;
        private int _maxRoomArea;

        /// <summary>
        /// Room dimension ranges that CreateRandomRoom draws sizes from.
        /// </summary>
        private DimensionConfiguration _roomWidthConfig;
        private DimensionConfiguration _roomHeightConfig;
        private int _randomSeed;
        

        public int Width => _width;

        public int Height => _height;

        public Enums.ELogicalTiles[,] Tiles => _tiles;

        public List<DungeonRoom> Rooms => _rooms;
        
        private DungeonRoom _initialRoom;
        private DungeonRoom _finalRoom;
        
        public DungeonRoom InitialRoom => _initialRoom;
        public DungeonRoom FinalRoom => _finalRoom;
        public Dungeon(DungeonLayoutConfiguration config)
        {
            _width = config.Width;
            _height = config.Height;
            _doorPadding = config.DoorPadding;
            
            _rooms = new List<DungeonRoom>();
            
            // InitState sets Unity's global generator, so every later Random call, including the
            // stairs pick in SetUpPositions, repeats for the same seed; with no positive seed the
            // current global state is used as it is.
            if (config.RandomSeed > 0)
            {
                Debug.Log("Dungeon Seed = " + config.RandomSeed);
                _randomSeed = config.RandomSeed;
                UnityEngine.Random.InitState(_randomSeed);
            }

            DungeonRoomConfiguration dungeonRoomConfig = config.DungeonRoomConfiguration;

            DimensionConfiguration widthConfig = dungeonRoomConfig.Width;
            DimensionConfiguration heightConfig = dungeonRoomConfig.Height;
            
            // Derived fallbacks: maxRooms is how many smallest rooms would tile the whole area,
            // e.g. a 40x30 dungeon with 5x5 minimum rooms gives 1200 / 25 = 48, and maxArea is the
            // largest room the ranges allow.
            var maxArea = widthConfig.MAX * heightConfig.MAX;
            var minArea = widthConfig.MIN * heightConfig.MIN;
            var maxRooms = Mathf.FloorToInt((_width * _height) / minArea);
            
            // These copies take the values as read here, before the parity adjustment and checks
            // below run on widthConfig and heightConfig.
            _roomWidthConfig = new DimensionConfiguration(widthConfig.MIN, widthConfig.MAX, widthConfig.OnlyOdd, widthConfig.OnlyEven);
            _roomHeightConfig = new DimensionConfiguration(heightConfig.MIN, heightConfig.MAX, heightConfig.OnlyOdd,
                heightConfig.OnlyEven);
            
            _maxRooms = dungeonRoomConfig.MAXRooms > 0 ? dungeonRoomConfig.MAXRooms : maxRooms;
            _maxRoomArea = dungeonRoomConfig.MAXArea > 0 ? dungeonRoomConfig.MAXArea : maxArea;
            
            // The checks below only log errors; construction and generation continue whatever they
            // report.
            AdjustDimensionConfigForParity(widthConfig);
            AdjustDimensionConfigForParity(heightConfig);
            
            CheckDimensionConfig(widthConfig);
            CheckDimensionConfig(heightConfig);

            if (widthConfig.MAX > _width)
            {
                Debug.LogError("Room max width cannot exceed dungeon width.");
            }
            if (heightConfig.MAX > _height)
            {
                Debug.LogError("Room max height cannot exceed dungeon height.");
            }
            if (_maxRoomArea < minArea)
            {
                Debug.LogError("The minimum dimensions specified exceeds the given maxArea.");
            }
           
            // Order matters: Generate writes doors into each room's own tile array, and
            // CreateTilesMap copies those arrays, so the map only shows doors because it runs
            // second.
            Generate();
            CreateTilesMap();
        }

        public void SetUpPositions()
        {
            // Room 0 is the first, centred room. Random.Range(1, Count) excludes the upper bound,
            // so the stairs room is any other room; with a single room, the stairs go in room 0.
            _initialRoom = _rooms[0];
            _finalRoom = _rooms.Count > 1 ? _rooms[Random.Range(1, _rooms.Count)] : _initialRoom;
            // The stairs go only into the dungeon map, not into the room's own tiles, so a later
            // CreateTilesMap would erase them.
            _tiles[_finalRoom.Center.x, _finalRoom.Center.y] = Enums.ELogicalTiles.Stairs;
        }

        /// <summary>
        /// Logs the map as text, one character per tile, with the highest y row printed first; a
        /// tile value with no case here adds no character.
        /// </summary>
        public void DrawToConsole()
        {
            var tiles = "";
            for (int h = _height - 1; h >= 0; h--)
            {
                for (int w = 0; w < _width; w++)
                {
                    switch (_tiles[w, h])
                    {
                        case Enums.ELogicalTiles.Empty:
                            tiles += "X";
                            break;
                        case Enums.ELogicalTiles.Floor:
                            tiles += " ";
                            break;
                        case Enums.ELogicalTiles.Door:
                            tiles += "O";
                            break;
                        case Enums.ELogicalTiles.Wall:
                            tiles += "#";
                            break;
                    }
                }

                tiles += "\n";
            }
            Debug.Log(tiles);
        }

        /// <summary>
        /// When a parity rule is set, moves MIN up and MAX down to the nearest allowed value, e.g.
        /// onlyOdd with 4..10 becomes 5..9; MIN only rises and MAX only falls, so the range never
        /// widens.
        /// </summary>
        private void AdjustDimensionConfigForParity(DimensionConfiguration dimensionConfig )
        {
            if (dimensionConfig.OnlyOdd) 
            {
                if (dimensionConfig.MIN.IsEven()) 
                {
                    dimensionConfig.MIN++;
                    Debug.Log("Dungeon: warning, min dimension adjusted to match onlyOdd setting.");
                }
                if (dimensionConfig.MAX.IsEven()) 
                {
                    dimensionConfig.MAX--;
                    Debug.Log("Dungeon: warning, max dimension adjusted to match onlyOdd setting.");
                }
            }
            else if (dimensionConfig.OnlyEven)
            {

                if (dimensionConfig.MIN.IsOdd())
                {
                    dimensionConfig.MIN++;
                    Debug.Log("Dungeon: warning, min dimension adjusted to match onlyEven setting.");
                }
                if (dimensionConfig.MAX.IsOdd())
                {
                    dimensionConfig.MAX--;
                    Debug.Log("Dungeon: warning, max dimension adjusted to match onlyEven setting.");
                }
            }
        }
        
    /// <summary>
    /// Validates one dimension range after the parity adjustment; each problem is only logged.
    /// </summary>
    private void CheckDimensionConfig(DimensionConfiguration dimensionConfig )
    {
        if (dimensionConfig.OnlyEven && dimensionConfig.OnlyOdd)
        {
            Debug.LogError("Cannot use both onlyEven and onlyOdd in room's width/height config.");
        }
        if (dimensionConfig.MAX < dimensionConfig.MIN)
        {
            Debug.LogError("Room width and height max must be >= min.");
        }
        if (dimensionConfig.MIN < 3)
        {
            Debug.LogError("Room width and height must be >= 3.");
        }
    }

    /// <summary>
    /// Integer division already floors, e.g. a 41x30 dungeon has its centre at (20, 15).
    /// </summary>
    private (int,int) GetCenter()
    {
        int x =Mathf.FloorToInt(_width / 2);
        int y = Mathf.FloorToInt(_height / 2);
        return (x, y);
    }

    /// <summary>
    /// Resets the room list and the cell grid, places the first room on the centre, then calls
    /// GenerateRoom until the cap is reached or _maxRooms * 5 calls have run; a call can fail to
    /// place its room, so the final count may stay below the cap.
    /// </summary>
    private void Generate()
    {
        _rooms = new List<DungeonRoom>();
        _roomGrid = new DungeonRoom[_width, _height][];
        for (int w = 0; w < _width; w++)
        {
            for (int h = 0; h < _height; h++)
            {
                // Four slots per cell; CanFitRoom rejects any overlap, so a cell is only ever
                // covered by one room and in practice only the first slot fills.
                _roomGrid[w, h] = new DungeonRoom[4];
            }
        }

        (int x, int y) = GetCenter();
            
        DungeonRoom room = CreateRandomRoom();
        // Offsets by half the size so the room's middle sits on the centre, e.g. centre x 20 and
        // width 7 give X = 17, spanning 17..23.
        room.SetPosition(x - Mathf.FloorToInt(room.Width / 2), y - Mathf.FloorToInt(room.Height / 2));
        AddRoom(room);

        var tries = 0;
        var maxTries = _maxRooms * 5;
        
        while (_rooms.Count < _maxRooms && tries < maxTries)
        {
            GenerateRoom();
            tries++;
        }
    }

    /// <summary>
    /// Draws a width and a height, corrects each for parity, and redraws both until the area is
    /// within _maxRoomArea. Unity's integer Random.Range excludes its upper bound, so a raw draw
    /// lies in MIN..MAX-1; e.g. with 5..9 and onlyOdd, a draw of 6 becomes 5 and a draw of 8
    /// becomes 7.
    /// </summary>
    private DungeonRoom CreateRandomRoom()
    {
        int width = 0;
        int height = 0;
        int area = 0;
        do
        {
            width = Random.Range(_roomWidthConfig.MIN, _roomWidthConfig.MAX);
            FixIfEvenOrOdd(ref width, _roomWidthConfig);
            
            height = Random.Range(_roomHeightConfig.MIN, _roomHeightConfig.MAX);
            FixIfEvenOrOdd(ref height, _roomHeightConfig);
            
            area = width * height;
        } while (area > _maxRoomArea); // A dungeonRoom must not exceed the max dungeonRoom area

        return new DungeonRoom(width, height);
    }

    /// <summary>
    /// Shifts a value of the wrong parity by one, downwards unless it already equals MIN, in which
    /// case upwards; e.g. onlyOdd with MIN 4 turns 4 into 5 and 6 into 5.
    /// </summary>
    private void FixIfEvenOrOdd(ref int value, DimensionConfiguration valueConfig)
    {
        if ((value.IsEven() && valueConfig.OnlyOdd) || (value.IsOdd() && valueConfig.OnlyEven))
        {
            if (value > valueConfig.MIN)
            {
                value--;
            }
            else
            {
                value++;
            }
        }
    }

    /// <summary>
    /// Rejects a room that leaves the dungeon or overlaps a placed room. Otherwise it appends the
    /// room and writes it into the first free slot of every cell it covers, edges included; a cell
    /// whose slots are all taken silently skips the room.
    /// </summary>
    private bool AddRoom(DungeonRoom dungeonRoomToAdd)
    {
        if (!CanFitRoom(dungeonRoomToAdd))
        {
            return false;
        }
        
        _rooms.Add(dungeonRoomToAdd);

        for (int w = dungeonRoomToAdd.Left; w <= dungeonRoomToAdd.Right; w++)
        {
            for (int h = dungeonRoomToAdd.Top; h <= dungeonRoomToAdd.Bottom; h++)
            {
                for(int room = 0; room < _roomGrid[w, h].Length; room++)
                {
                    if (_roomGrid[w, h][room] == null)
                    {
                        _roomGrid[w, h][room] = dungeonRoomToAdd;
                        break;
                    }
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Bounds are inclusive on both sides, and Overlaps counts a shared edge cell as overlap, so
    /// accepted rooms sit side by side with separate wall rows rather than sharing one.
    /// </summary>
    private bool CanFitRoom(DungeonRoom dungeonRoom)
    {
        if (dungeonRoom.X < 0 || dungeonRoom.Right > _width - 1)
        {
            return false;
        }
        if (dungeonRoom.Y < 0 || dungeonRoom.Bottom > _height - 1)
        {
            return false;
        }
        for (int i = 0; i < _rooms.Count; i++)
        {
            if (dungeonRoom.Overlaps(_rooms[i]))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Draws one room size and tries up to 150 random attachment spots for it. At the first spot
    /// that fits it cuts a door pair through the two touching walls and stops; if every try fails,
    /// nothing is added.
    /// </summary>
    private void GenerateRoom()
    {
        DungeonRoom newDungeonRoom = CreateRandomRoom();
        
        int tries = 150;
        while (tries > 0)
        {
            tries--;

            (int, int, DungeonRoom) newRoomPositioning = FindRoomAttachment(newDungeonRoom);
            newDungeonRoom.SetPosition(newRoomPositioning.Item1, newRoomPositioning.Item2);

            if (AddRoom(newDungeonRoom))
            {
                (var door1, var door2) = FindNewDoorLocation(newDungeonRoom, newRoomPositioning.Item3);
            
                AddDoor(door1);
                AddDoor(door2);
                break;
            }
        }
    }

    /// <summary>
    /// Picks a random placed room and side, and returns a position that puts the new room flush
    /// against that side along with the chosen neighbour. Along the wall the position slides so the
    /// two spans overlap enough to hold a padded door. E.g. a neighbour spanning 10..20, a new
    /// width of 7 and door padding 1 give x in 6..17, so the new room overlaps columns 10..12 at x
    /// 6 and columns 17..20 at x 17.
    /// </summary>
    private (int, int, DungeonRoom) FindRoomAttachment(DungeonRoom dungeonRoom)
    {
        DungeonRoom wallSelected = _rooms[Random.Range(0, _rooms.Count)];

        int x=0, y = 0;
        
        int padding = 2*_doorPadding;
        // Case 0 puts the new room just before the neighbour's first row on the y axis, 1 just
        // before its first column, 2 just after its last column and 3 just after its last row.
        switch (Random.Range(0,4))
        {
            case 0:
                x = Random.Range(wallSelected.Left - (dungeonRoom.Width - 1) + padding, wallSelected.Right - padding);
                y = wallSelected.Top - dungeonRoom.Height;
                break;
            case 1:
                x = wallSelected.Left - dungeonRoom.Width;
                y = Random.Range(wallSelected.Top - (dungeonRoom.Height - 1) + padding, wallSelected.Bottom - padding);
                break;
            case 2:
                x = wallSelected.Right + 1;
                y = Random.Range(wallSelected.Top - (dungeonRoom.Height - 1) + padding, wallSelected.Bottom - padding);
                break;
            case 3:
                x = Random.Range(wallSelected.Left - (dungeonRoom.Width - 1) + padding, wallSelected.Right - padding);
                y = wallSelected.Bottom + 1;
                break;
        }

        return (x, y, wallSelected);
    }

    /// <summary>
    /// Finds which side room1, the new room, touches room2 by matching the exact offsets
    /// FindRoomAttachment produces. It then draws a door position along the shared span,
    /// _doorPadding tiles in from its ends. Continuing the example, a neighbour at 10..20 and a new
    /// room at 6..12 with padding 1 give Random.Range(11, 11), which Unity returns as 11. If no
    /// side matches, both doors stay at (-1, -1).
    /// </summary>
    private ((int, int), (int, int)) FindNewDoorLocation(DungeonRoom room1, DungeonRoom room2)
    {
        (int, int) door1Pos = (-1, -1);
        (int, int) door2Pos = (-1, -1);

        // room1 ends on the row just before room2's first row.
        if (room1.Y == room2.Y - room1.Height) // top
        {
            door1Pos.Item1 = door2Pos.Item1 = Random.Range(Mathf.FloorToInt(Mathf.Max(room2.Left, room1.Left) + _doorPadding), Mathf.FloorToInt(Mathf.Min(room2.Right, room1.Right)- _doorPadding));
            door1Pos.Item2 = room1.Y + room1.Height - 1;
            door2Pos.Item2 = room2.Y;
        }
        else if (room1.X == room2.X - room1.Width) // right
        {
            door1Pos.Item1 = room1.X + room1.Width - 1;
            door2Pos.Item1 = room2.X;
            door2Pos.Item2 = door1Pos.Item2 = Random.Range(Mathf.FloorToInt(Mathf.Max(room2.Top, room1.Top) + _doorPadding), Mathf.FloorToInt(Mathf.Min(room2.Bottom, room1.Bottom) - _doorPadding));
        }
        else if (room1.X == room2.X + room2.Width) // left
        {
            door1Pos.Item1 = room1.X;
            door2Pos.Item1 = room2.X + room2.Width - 1;
            door2Pos.Item2 = door1Pos.Item2 = Random.Range(Mathf.FloorToInt(Mathf.Max(room2.Top, room1.Top) + _doorPadding), Mathf.FloorToInt(Mathf.Min(room2.Bottom, room1.Bottom) - _doorPadding));
        }
        else if (room1.Y == room2.Y + room2.Height) // bottom
        {
            door1Pos.Item1 = door2Pos.Item1 = Random.Range(Mathf.FloorToInt(Mathf.Max(room2.Left, room1.Left) + _doorPadding), Mathf.FloorToInt(Mathf.Min(room2.Right, room1.Right) - _doorPadding));
            door1Pos.Item2 = room1.Y;
            door2Pos.Item2 = room2.Y + room2.Height - 1;
        }

        return (door1Pos, door2Pos);
    }

    /// <summary>
    /// Marks the door in every room registered at that cell, converting the absolute position to
    /// each room's local coordinates, and records it in that room's door list; it stops at the
    /// first empty slot because AddRoom fills slots front to back.
    /// </summary>
    private void AddDoor((int, int) doorPos)
    {
        DungeonRoom[] roomsForDoor = _roomGrid[doorPos.Item1, doorPos.Item2];

        for (int i = 0; i < roomsForDoor.Length; i++)
        {
            if (roomsForDoor[i] == null)
            {
                break;
            }
            
            roomsForDoor[i].SetTileTypeAt(doorPos.Item1 - roomsForDoor[i].X, doorPos.Item2 - roomsForDoor[i].Y, ELogicalTiles.Door);
            roomsForDoor[i].AddDoorAt(doorPos.Item1 - roomsForDoor[i].X, doorPos.Item2 - roomsForDoor[i].Y);
        }
    }

    /// <summary>
    /// Starts with every cell Empty, then copies each room's local walls, floor and doors to their
    /// absolute positions; rooms never overlap, so the copy order does not change the result.
    /// </summary>
    private void CreateTilesMap()
    {
        _tiles = new ELogicalTiles[_width, _height];

        for (int w = 0; w < _width; w++)
        {
            for (int h = 0; h < _height; h++)
            {
                _tiles[w, h] = ELogicalTiles.Empty;
            }
        }

        foreach (DungeonRoom dungeonRoom in _rooms)
        {
            for (int w = dungeonRoom.X; w < dungeonRoom.X + dungeonRoom.Width; w++)
            {
                for (int h = dungeonRoom.Y; h < dungeonRoom.Y + dungeonRoom.Height; h++)
                {
                    _tiles[w ,  h] = dungeonRoom.GetTileTypeAt(w - dungeonRoom.X, h - dungeonRoom.Y);
                }
            }
        }
    }
}
}
