/*
 * Builds a mining level at scene start: a frame of bedrock blocks around a rectangular grid of
 * cells, then fills each grid cell with a crystal, a randomly chosen item block or an empty
 * placeholder object. Start picks which cell indices hold crystals and then calls Generate, which
 * runs decor, bedrock frame, grid creation, AfterGenPusher placement, cell filling and player
 * placement in that order. TheMatrix is the shared state: a row-major list of cells, each with a
 * local offset, an occupying object and a blocked flag that stops the filler from spawning there.
 * Spawned blocks are parented under ObjectHolder.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;


public class TheGenerator : MonoBehaviour
{
    #region Other
    public GameObject BedRock;
    [System.NonSerialized]
    public GameObject ObjectHolder; // Объект для того чтобы хранить всякое
    public GameObject LevelDecor;
    public int Level;
    public GameObject AfterGenPusher;
    /// <summary>
    /// Count of fillable cells, (MiningWidthBlocks + 1) * MiningHeightBlocks; GetTheObject divides
    /// cell indices by it to get a depth percent.
    /// </summary>
    public float endblocks;
    Registry Register;
    #endregion
    #region Settings
    [Header("MainSettings")]
    public Vector2 StartOffset = new Vector2(0, 0);
    public Vector2 BlockSize = new Vector2(0.5f, 0.5f);
    /// <summary>
    /// Thickness in blocks of the unminable bedrock on the left, right and bottom; it also shifts
    /// the grid right by this many block widths.
    /// </summary>
    public float CannotMinesizeBlocks = 40f;
    public float BedrockTOPSize = 3f;
    public float MiningWidthBlocks = 10; // В Блоках
    public float MiningHeightBlocks = 30; // В Блоках
    #endregion
    #region Other
    [System.NonSerialized]
    public List<thematrix> TheMatrix = new List<thematrix>();
    [System.NonSerialized]
    public List<theitem> SpawnObjects = new List<theitem>();
    int toendcrystals = 1;
    /// <summary>
    /// Cell indices that get a "crystallpart" block; resposSpawnCrys does the same for
    /// "rescrystallpart".
    /// </summary>
    public List<int> posSpawnCrys = new List<int>();
    public List<int> resposSpawnCrys = new List<int>();
    #endregion
    void Start()
    {
        Register = GameObject.Find("Player").GetComponent<Registry>();

        if (!ObjectHolder) // Если объект хранения объектов не занят
        {
            ObjectHolder = new GameObject(); // То он будет этот обхект
            ObjectHolder.name = "Objects";
        }

        // With the defaults (10 wide, 30 high): pos = (int)(11 * 30 * 0.9) = 297 and posmin =
        // (int)118.8 = 118, so crystals land in cells 118 to 296, because integer Random.Range
        // excludes its upper bound.
        int pos = (int)((MiningWidthBlocks + 1) * MiningHeightBlocks * 0.9f);
        int posmin = (int)(pos * 0.4f);
        endblocks = (MiningWidthBlocks + 1) * MiningHeightBlocks;

        if (!GameObject.Find("Player").GetComponent<GlobalWorld>().IsCompleatedLevel())
        {
            for (int i = 0; i < toendcrystals; i++)
            {
                int newpos = Random.Range(posmin, pos);

                // Rerolls until the index is new to this list; the two lists are not checked
                // against each other, and GetTheObject prefers posSpawnCrys when both hold an
                // index.
                while (posSpawnCrys.Contains(newpos))
                {
                    newpos = Random.Range(posmin, pos);
                }

                posSpawnCrys.Add(newpos);
            }
        }
        // The research crystal appears on roughly 40% of loads, and only while the level is not
        // researched.
        if (Random.Range(0, 100) < 40 && !GameObject.Find("Player").GetComponent<GlobalWorld>().IsResearchedLevel())
        {

            for (int i = 0; i < toendcrystals; i++)
            {
                int newpos = Random.Range(posmin, pos);

                
                while (resposSpawnCrys.Contains(newpos))
                {
                    newpos = Random.Range(posmin, pos);
                }

                resposSpawnCrys.Add(newpos);
            }
        }

        Generate();
    }
    /// <summary>
    /// Replaces the item pool read by GetTheObject; Generate runs in Start, so a pool set after
    /// that has no effect on this level.
    /// </summary>
    public void AfterGWInit(List<theitem> _itms) {
        SpawnObjects = _itms;
    }

    /// <summary>
    /// Spawns width - 1 copies in a row, one BlockSize.x apart, starting one block right of _pos;
    /// _pos itself gets no block. An empty firstname falls back to the prefab's name.
    /// </summary>
    public void GenerateLine(Vector2 _pos, float width, GameObject _block, string firstname = "")
    {
        if (firstname == string.Empty) firstname = _block.name;

        for (float i = 1; i < width; i++) // Начальный блок пропускается чтобы избежать неаправильного спавна
        {
            GameObject cube = Instantiate(_block, _pos + new Vector2(BlockSize.x * i, 0), Quaternion.identity, ObjectHolder.transform);
            cube.name = firstname;
        }
    }

    public void SpawnCubeBox()
    {

        float Stable = CannotMinesizeBlocks; // Бедроки

        // With the defaults width = 10 + 40 * 2 = 90, so each top and bottom row holds 89 blocks.
        float width = MiningWidthBlocks + Stable * 2;
        {
            for (int j = 0; j < BedrockTOPSize; j++)
            {
                GenerateLine(StartOffset - new Vector2(0, BlockSize.y * j), width, BedRock,"TopLine");// Тут линия верхних блоков идёт
            }

            for (int i = 0; i < MiningHeightBlocks; i++) // Линия при майнинге которая слева
            {
                // Left wall: Stable - 1 blocks per grid row, ending one block left of the grid's
                // first column.
                GenerateLine(StartOffset - new Vector2(0, BlockSize.y * (BedrockTOPSize + i)), Stable, BedRock, "LeftLine");
            }

            for (int i = 0; i < MiningHeightBlocks; i++) // Линия при майнинге которая справа
            {
                // The right wall starts from the grid's last column, so its first spawned block
                // sits just right of the grid (x 25.5 with defaults, where grid columns run from
                // 20 to 25).
                GenerateLine(StartOffset + new Vector2(BlockSize.x * (MiningWidthBlocks + CannotMinesizeBlocks), -(BlockSize.y * (BedrockTOPSize + i))), Stable, BedRock, "RightLine");
            }

            Stable = CannotMinesizeBlocks; // снизу который 
            for (int i = 0; i < Stable; i++)
            {
                // The bottom layer begins on the row of the grid's last matrix row, which
                // SpawnBlocksOnMatrixSystem leaves unfilled.
                GenerateLine(StartOffset - new Vector2(0, BlockSize.y * (i + BedrockTOPSize + MiningHeightBlocks)), width, BedRock, "The-Ending"); // Линия Снизу
            }
        }
    }

    public void Generate()
    {
        // Decor is placed only when GlobalWorld.Level is 0, 20 units left of StartOffset and one
        // block above it.
        if (LevelDecor && GameObject.Find("Player").GetComponent<GlobalWorld>().Level == 0) {
            GameObject _levdec = Instantiate(LevelDecor,
                ObjectHolder.transform.position,
                Quaternion.identity);
            _levdec.transform.position += new Vector3(StartOffset.x - 20f, StartOffset.y + BlockSize.y, 0); 
        }
        // Order matters: the grid must exist before AfterGenPush reads and blocks cells, and those
        // cells must be blocked before SpawnBlocksOnMatrixSystem so that it skips them.
        SpawnCubeBox();
        GenTheMatrix();
        AfterGenPush();
        SpawnBlocksOnMatrixSystem();
        prepareSPAWN();
    }

    /// <summary>
    /// Crystal lists are checked first, then the first SpawnObjects entry whose roll succeeds wins,
    /// so earlier entries get first pick; returns null when none does.
    /// </summary>
    public GameObject GetTheObject(int _number)
    {
        GameObject TheObj = null;

        if (posSpawnCrys.Contains(_number)) {

            TheObj = Instantiate(Register.Try("crystallpart").Obj,
                           Vector3.zero,
                           Quaternion.identity,
                           ObjectHolder.transform);

            TheObj.name = Register.Try("crystallpart").name;

            return TheObj;
        }
        if (resposSpawnCrys.Contains(_number))
        {

            TheObj = Instantiate(Register.Try("rescrystallpart").Obj,
                            Vector3.zero,
                            Quaternion.identity,
                            ObjectHolder.transform);
            TheObj.name = Register.Try("rescrystallpart").name;

            return TheObj;
        }

        foreach (theitem i in SpawnObjects)
        {
           
            // The roll is a float from 0.01 to 100, compared against chance as a percentage.
            float rnd = Random.Range(0.01f, 100); // Рандомизация
            float chance = i.chance;

            // depth is the cell index as a percent of endblocks, e.g. cell 165 of 330 gives
            // 50.
            float depth = _number * 100 / endblocks;

            // Strictly inside the item's depth range its chance gains bonusratemult, e.g. chance 5
            // with bonus 3 gives 8.
            if (depth > i.MinMaxBonusChances.x && depth < i.MinMaxBonusChances.y) {
                chance += i.bonusratemult;
            }

            // Если шанс ниже 3 то постепенно шанс повышается в местах от низа к верху него
            if (i.chance < 3f && depth < 20f) {
                // For rare items near the top this replaces the chance outright, dropping any
                // bonus: chance 2 at depth 10 becomes 2 / 30 ≈ 0.067, rising toward 2 / 20 = 0.1
                // as depth nears 20.
                chance = i.chance / (40f - depth);
            }

            if (rnd <= chance) // Найден!!
            {
                TheObj = Instantiate(i.Obj,
                           Vector3.zero,
                           Quaternion.identity,
                           ObjectHolder.transform);

                TheObj.name = i.name;
                return TheObj;
            }
        }
       
        return TheObj;
    }

    /// <summary>
    /// Builds (MiningHeightBlocks + 1) rows of (MiningWidthBlocks + 1) cells, 31 × 11 = 341 with
    /// the defaults, each with no object and unblocked; a second call appends another full set.
    /// </summary>
    public void GenTheMatrix()
    {
        for (int i = 0; i < MiningHeightBlocks + 1; i++)
        {
            for (int j = 0; j < MiningWidthBlocks  + 1; j++)
            {
                TheMatrix.Add(new thematrix(new Vector2(BlockSize.x * j, -BlockSize.y * i), null, false));
            }
        }
    }

    /// <summary>
    /// Blocks the top-left size.x columns by size.y rows; size (3, 2) with 11 columns blocks cells
    /// 0, 1, 2, 11, 12 and 13.
    /// </summary>
    public void MakeClearCube(Vector2 size)
    {
        // Rejects a size whose cell count exceeds the grid and logs an error instead.
        if (TheMatrix.Count < size.x * size.y)
        {
            Debug.LogError("The Matrixx Error");
            return;
        }

        if (size.x > 0 && size.y > 0)
        {
            for (int i = 0; i < size.x; i++)
            {
                TheMatrix[i].ToGeneratorBlocked = true;
                for (int j = 0; j < size.y; j++)
                {
                    TheMatrix[(((int)MiningWidthBlocks + 1) * j) + i].ToGeneratorBlocked = true;
                }
            }
        }
    }

    /// <summary>
    /// Matches each child to a cell by world position, storing it and blocking the cell. Children
    /// with more than one child are also searched recursively; a child with exactly one child is
    /// not descended into.
    /// </summary>
    public void SetMM(Transform _father)
    {
        foreach (Transform trans in _father)
        {
            if (trans.childCount > 1)
            {
                SetMM(trans);
            }

            int pos = GetMatrixByPos(trans.position);

            if (pos != -1)
            {
                TheMatrix[pos].obj = trans.gameObject;
                TheMatrix[pos].ToGeneratorBlocked = true;
            }
        }
    }

    /// <summary>
    /// Places the pusher so its MatrixedPos is measured from cell 0's world position, clears its
    /// BlocksSize area, then claims the cells its children sit on.
    /// </summary>
    public void AfterGenPush() // Пушим пустые блоки)) (Генератор Наоборот)
    {
        if (AfterGenPusher)
        {
            MakeClearCube(AfterGenPusher.GetComponent<AfterGenPusher>().BlocksSize);
            AfterGenPusher.transform.position = new Vector3(
                UnCalculatePosition(0).x + AfterGenPusher.GetComponent<AfterGenPusher>().MatrixedPos.x,
                UnCalculatePosition(0).y + AfterGenPusher.GetComponent<AfterGenPusher>().MatrixedPos.y,
                AfterGenPusher.transform.position.z
                );
            AfterGenPusher.transform.SetParent(ObjectHolder.transform);

            SetMM(AfterGenPusher.transform);
        }

    }

    /// <summary>
    /// Linear scan returning the first cell whose world position equals pos in x and y under
    /// Unity's Vector2 equality, or -1; positions off the grid spacing never match.
    /// </summary>
    public int GetMatrixByPos(Vector3 pos)
    {
        for (int i = 0; i < TheMatrix.Count; i++)
        {
            if (UnCalculatePosition(i) == new Vector2(pos.x, pos.y))
            {
                return i;
            }
        }
        return -1;
    }

    public void SpawnBlocksOnMatrixSystem()
    {
        // Only the first MiningHeightBlocks rows are filled; the extra matrix row stays empty.
        for (int i = 0; i < (MiningWidthBlocks + 1) * MiningHeightBlocks; i++) 
        {
            CreateBlockInMatrix(i, true);
        }
    }

    private void CreateBlockInMatrix(int _number, bool _gen) {

        if (TheMatrix.Count < _number) return;

        // With _gen true, blocked cells are skipped; with false the flag is ignored, but an
        // occupied cell is still never refilled.
        if (!_gen || (_gen && !TheMatrix[_number].ToGeneratorBlocked))
        {
            if (!TheMatrix[_number].obj)
            {
                GameObject TheObj = GetTheObject(_number);

                if (!TheObj)
                {

                    TheObj = new GameObject();
                    TheObj.transform.SetParent(ObjectHolder.transform);
                    TheObj.name = "SpawnBlock";
                }
                TheMatrixUse(_number, TheObj);
            }
        }
    }

    private void TheMatrixUse(int _number, GameObject _block)
    {
        TheMatrix[_number].ToGeneratorBlocked = true;
        TheMatrix[_number].obj = _block;

        // Blocks are instantiated at Vector3.zero and are only moved to their cell's world
        // position here.
        _block.transform.position = UnCalculatePosition(_number);
    }

    Vector2 UnCalculatePosition(int _number)
    {
        // Grid origin is CannotMinesizeBlocks blocks right of and BedrockTOPSize blocks below
        // StartOffset, (20, -1.5) with the defaults; cell 12's offset (0.5, -0.5) then gives
        // (20.5, -2) plus StartOffset.
        Vector2 rtn = new Vector2(CannotMinesizeBlocks * BlockSize.x, -(BedrockTOPSize * BlockSize.y));
        rtn += StartOffset;

        rtn += TheMatrix[_number].pos;

        return rtn;
    }

    /// <summary>
    /// If a "SpawnPositione" object exists, moves the player there and sets PlayerMove.targetmove
    /// to the same point so the move target matches.
    /// </summary>
    void prepareSPAWN() {
        if (GameObject.Find("SpawnPositione")) {
            GameObject _p = GameObject.Find("Player");
            Vector3 _sp = GameObject.Find("SpawnPositione").transform.position;
            _p.transform.position = _sp;
            _p.GetComponent<PlayerMove>().targetmove = new Vector2(_p.transform.position.x, _p.transform.position.y);
        }
    }

}
