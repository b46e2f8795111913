/*
 * Runs a grid arcade game from one Unity MonoBehaviour whose state is all held in static fields.
 * Start builds the camera, buttons, an on-screen arrow pad, a 20-by-37 cell grid, the wall blocks
 * and the balls. Update turns touch, mouse and keyboard input into four direction flags, then
 * moves the player ball, five reds and three purples, and counts the reds that are sealed off. The
 * player lays blocks that become fixed walls once it reaches an existing block. Crossing that
 * fresh trail, a red touching it, or a purple touching the player sets stop and shows a marker.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = System.Object;
using Random = UnityEngine.Random;

/// <summary>
/// Unity calls Start once and then Update every frame; the static members below are driven from
/// these two.
/// </summary>
public class Init : MonoBehaviour
{
    #region const
    /// <summary>
    /// Cells are indexed row-major from the top-left, so a cell's index is row * widthPanel +
    /// column, and 20 x 37 gives 740 cells. CheckAloneRed relies on this order, stepping ±1 for
    /// horizontal neighbours and ±widthPanel for vertical ones.
    /// </summary>
    private const int widthPanel = 20; // ширина панели
    private const int heightPanel = 37; // высота панели
    /// <summary>
    /// Grid step: the player ball moves, and blocks sit, at multiples of d from xPanel and yPanel.
    /// d_2 is the half-cell tolerance used when matching a position to a cell.
    /// </summary>
    private const float d = 0.25f; // размер блока
    private const float d_2 = 0.125f; // 1/2 размера блока
    private const float zPanel = 2f; // ось Z панели
    /// <summary>
    /// Used only for the purples' horizontal start at ±2.25, which lies between the two wall
    /// columns at ±2.125 and ±2.375.
    /// </summary>
    private const float xStart = -2.25f; // ось X начала игровой панели
    private const float xPanel = -2.375f; // ось X панели управления 
    /// <summary>
    /// Bounds of the grid's cell centres. The player ball is accepted up to 0.1 beyond them, and a
    /// pointer press must fall strictly inside them to reach the arrow pad.
    /// </summary>
    private const float minXPanel = -2.375f; // ось X гр панели 
    private const float maxXPanel = 2.375f; // ось X пр панели 
    /// <summary>
    /// Top row's y; the bottom row is yPanel - 36 * d = -4.8.
    /// </summary>
    private const float yPanel = 4.2f; // ось Y панели 
    private const float minYPanel = -4.85f; // ось Y нж панели 
    private const float maxYPanel = 4.25f; // ось Y вр панели 
    /// <summary>
    /// Arrow-pad strokes sit at z -2, the nearest to the camera at z -10 of the layers used here
    /// (panel 2, blocks 1, player 0, reds and purples -1).
    /// </summary>
    private const float zPiko = -2f; // ось Z пиктограм
    private const float sPiko = 3f; // размер пиктолграмы
    /// <summary>
    /// Passed with tLinePiko to SpriteFactory.CreateSprite as the two size arguments of every arrow
    /// stroke.
    /// </summary>
    private const int lLinePiko = 110; // длина линии пиктограмы
    private const int tLinePiko = 4; // толщина линии пиктограмы
    #endregion
    #region event
    private void Awake()
    {
    }
    /// <summary>
    /// Order matters. The camera comes first, and CreatePiko must run before ONPiko because ONPiko
    /// moves the pad sprites. LstPosPanel must also be filled before any ball or block code scans
    /// it. Any exception skips the remaining steps and calls SpriteFactory.ONrepStart instead.
    /// </summary>
    private void Start()
    {
        try
        {
            // Throws if no object named Main Camera exists, which lands in the catch below.
            InitCamera();
            // Three clickable buttons that OnClick matches by these exact names, so renaming one
            // here disconnects it from its action.
            SpriteFactory.CreateSprite("backspace", Res.backspace, new Vector3(-2F, 4.7F, -1F), new Vector3(1.9F, 1.9F, 1F), true);
            SpriteFactory.CreateSprite("question", Res.question, new Vector3(-0.5F, 4.7F, -1F), new Vector3(1.9F, 1.9F, 1F), true);
            SpriteFactory.CreateSprite("refr", Res.refr, new Vector3(1F, 4.7F, -1F), new Vector3(1.9F, 1.9F, 1F), true);
            SpriteFactory.CreateSprite("ver2", Res.c2, new Vector3(1.7F, 4.7F, 0F), new Vector3(0.9F, 0.9F, 0F), false);
            SpriteFactory.CreateSprite("ver1", Res.point, new Vector3(1.78F, 4.7F, 0F), new Vector3(0.9F, 0.9F, 0F), false);
            SpriteFactory.CreateSprite("ver0", Res.c5, new Vector3(1.86F, 4.7F, 0F), new Vector3(0.9F, 0.9F, 0F), false);
            CreatePiko();
            // fONPiko starts false, so this shows all four arrows in their unpressed look and
            // marks the pad as visible.
            ONPiko();
            SpriteFactory.CreateSprite("panel", Res.panel, new Vector3(0F, -0.3F, zPanel), new Vector3(2.73F, 3.03F, 1F), false);
            // Fills LstPosPanel with the 740 cell centres, which are used to snap the player and
            // to build the occupancy map.
            CreateLstPosPanel();
            // Each red starts parked off-screen at (100, 10) with Title "0". MoveReds reads that
            // Title as not yet launched and gives the ball a start position and a random velocity
            // on the first frame.
            Cred0 = new TreeNode { Title = "0", Key = SpriteFactory.CreateSprite("red0", Res.red, new Vector3(100, 10, zRed), new Vector3(2, 2, 0), false) };
            Cred1 = new TreeNode { Title = "0", Key = SpriteFactory.CreateSprite("red1", Res.red, new Vector3(100, 10, zRed), new Vector3(2, 2, 0), false) };
            Cred2 = new TreeNode { Title = "0", Key = SpriteFactory.CreateSprite("red2", Res.red, new Vector3(100, 10, zRed), new Vector3(2, 2, 0), false) };
            Cred3 = new TreeNode { Title = "0", Key = SpriteFactory.CreateSprite("red3", Res.red, new Vector3(100, 10, zRed), new Vector3(2, 2, 0), false) };
            Cred4 = new TreeNode { Title = "0", Key = SpriteFactory.CreateSprite("red4", Res.red, new Vector3(100, 10, zRed), new Vector3(2, 2, 0), false) };
            // The player ball begins on one of four random corner cells, all of which lie inside
            // the wall bands.
            blackGO = SpriteFactory.CreateSprite("black", Res.black, GetBlackStartpos(), s, false);
            // Marker shown over the player when a round is lost; it stays parked off-screen until
            // SetBlack_red moves it.
            black_redGO = SpriteFactory.CreateSprite("black_red", Res.black_red, new Vector3(100F, 10F, zBlack - 0.1F), s, false);
            // Purples use the same convention as the reds, where Title "0" means not launched;
            // MovePurples handles the launch.
            Cpurple0 = new TreeNode { text = "purple0", Title = "0", Key = SpriteFactory.CreateSprite("purple0", Res.purple, new Vector3(100, 10, zPurple), new Vector3(1.8F, 1.8F, 0), false) };
            Cpurple1 = new TreeNode { text = "purple1", Title = "0", Key = SpriteFactory.CreateSprite("purple1", Res.purple, new Vector3(100, 10, zPurple), new Vector3(1.8F, 1.8F, 0), false) };
            Cpurple2 = new TreeNode { text = "purple2", Title = "0", Key = SpriteFactory.CreateSprite("purple2", Res.purple, new Vector3(100, 10, zPurple), new Vector3(1.8F, 1.8F, 0), false) };
            // Builds the wall ring from the block pool; these walls are what the reds bounce off
            // and what the first trail connects to.
            CreateLstBlock();
            stop = false;
        }
        catch
        {
            // Reached on any exception in the steps above, including a missing camera.
            SpriteFactory.ONrepStart();
        }
    }
    /// <summary>
    /// Each frame this method counts down the button-press effect, reads one pointer source, reads
    /// keys, then advances the game. Touch takes precedence over the mouse. An exception anywhere
    /// calls SpriteFactory.ONrepUpdate once, guarded by fErrorUpdate, and later frames keep
    /// running.
    /// </summary>
    private void Update()
    {
        try
        {
            // Таймер для TreeNode CClick
            if (CClick != null)
            {
                // CClick.Value holds the seconds left of the 0.3 s press effect. When it runs out,
                // the saved scale in Attribute is restored and CClick is cleared, which lets
                // OnClick accept the next press. At 60 fps about 18 frames pass before that
                // release.
                var time = (float)(CClick.Value);
                time -= Time.deltaTime;
                if (time > 0f)
                {
                    CClick.Value = time;
                }
                else
                {
                    ((GameObject)(CClick.Key)).transform.localScale=(Vector3)CClick.Attribute;
                    CClick = null;
                }
            }
            if (Input.touchCount > 0)
            {
                switch (Input.GetTouch(0).phase)
                {
                    case TouchPhase.Began: // Нажатие
                        // Сканирование панели управления на нажатие
                        var posScanTouch = Camera.main.ScreenPointToRay(Input.GetTouch(0).position).GetPoint(10f);
                        // GetPoint(10) on a ray from the orthographic camera yields a point whose
                        // x and y are the world position under the finger, because such rays run
                        // straight along the view axis. Only the start of a touch is scanned, so
                        // sliding onto another arrow does not change direction until the finger is
                        // lifted and pressed again.
                        if (posScanTouch.x > minXPanel && posScanTouch.x < maxXPanel && posScanTouch.y > minYPanel && posScanTouch.y < maxYPanel)
                        {
                            // The first press inside the panel only reveals a hidden pad; later
                            // presses are tested against the arrows.
                            if (!fONPiko)
                            {
                                ONPiko();
                            }
                            else
                            {
                                ScanPiko(posScanTouch);
                            }
                        }
                        // Проверка на нажатие клавиши
                        RaycastHit rh; // Луч от камеры
                        // This test is independent of the pad test, so the same press can also hit
                        // a button's collider, which OnClick handles by name.
                        if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.GetTouch(0).position), out rh))
                        {
                            // Действие OnClick
                            OnClick(rh.collider.gameObject);
                        }
                        break;
                    // A touch that ends or is cancelled stops the marker and returns every arrow to
                    // its unpressed look.
                    case TouchPhase.Ended:
                    case TouchPhase.Canceled: // Отмена нажатия
                        // Работа с пиктограммой управления
                        fUp = false;
                        fDown = false;
                        fRight = false;
                        fLeft = false;
                        OFFUpPiko();
                        OFFDownPiko();
                        OFFRightPiko();
                        OFFLeftPiko();
                        break;
                }
            }
            else
            if (Input.GetMouseButtonDown(0))
            {
                // Сканирование панели управления на нажатие
                var posScanMouse = Camera.main.ScreenPointToRay(Input.mousePosition).GetPoint(10f);
                // Same as the touch path. This branch runs only when no finger is down, and the
                // chosen direction stays set until the button is released.
                if (posScanMouse.x > minXPanel && posScanMouse.x < maxXPanel && posScanMouse.y > minYPanel && posScanMouse.y < maxYPanel)
                {
                    if (!fONPiko)
                    {
                        ONPiko();
                    }
                    else
                    {
                        ScanPiko(posScanMouse);
                    }
                }
                // Проверка на нажатие клавиши мыши
                RaycastHit rh; // Луч от камеры
                if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out rh))
                {
                    // Действие OnClick
                    OnClick(rh.collider.gameObject);
                }
            }
            else
            if (Input.GetMouseButtonUp(0))
            {
                // Работа с пиктограммой управления
                fUp = false;
                fDown = false;
                fRight = false;
                fLeft = false;
                OFFUpPiko();
                OFFDownPiko();
                OFFRightPiko();
                OFFLeftPiko();
            }

            // The else-if chain handles only the first matching key in a frame; Escape and Q both
            // quit the application.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                Escape();
            }
            else
            if (Input.GetKeyDown(KeyCode.Q))
            {
                Quit();
            }
            else
            if (Input.GetKeyDown(KeyCode.Backspace))
            {
                Backspace();
            }
            else
            if (Input.GetKeyDown(KeyCode.Question))
            {
                Question();
            }
            else
            if (Input.GetKeyDown(KeyCode.RightArrow))
            {
                // A direction key hides the on-screen pad and sets its flag, which stays set until
                // that key's release below.
                OFFPiko();
                fRight = true;
            }
            else
            if (Input.GetKeyDown(KeyCode.LeftArrow))
            {
                OFFPiko();
                fLeft = true;
            }
            else
            if (Input.GetKeyDown(KeyCode.UpArrow))
            {
                OFFPiko();
                fUp = true;
            }
            else
            if (Input.GetKeyDown(KeyCode.DownArrow))
            {
                OFFPiko();
                fDown = true;
            }
            // Every arrow released in this frame clears its flag.
            if (Input.GetKeyUp(KeyCode.RightArrow))
            {
                fRight = false;
            }
            if (Input.GetKeyUp(KeyCode.LeftArrow))
            {
                fLeft = false;
            }
            if (Input.GetKeyUp(KeyCode.UpArrow))
            {
                fUp = false;
            }
            if (Input.GetKeyUp(KeyCode.DownArrow))
            {
                fDown = false;
            }
            // The player moves before the reds and purples, so their trail and collision checks
            // see any block laid this frame. CheckAloneRed runs last, on the updated positions.
            MoveBlack(); // Запуск черного шарика
            MoveReds(); // Запуск красных шариков
            MovePurples(); // Запуск фиолетовых шариков
            CheckAloneRed();
        }
        catch
        {
            // Reports only the first failure, because fErrorUpdate stays true afterwards.
            if (!fErrorUpdate)
            {
                SpriteFactory.ONrepUpdate();
                fErrorUpdate = true;
            }
        }
    }
    #endregion

    #region func
    /// <summary>
    /// Dispatches a click by GameObject name; any other name, including ball and block sprites, is
    /// ignored.
    /// </summary>
    private static void OnClick(GameObject goClick)
    {
        if (goClick.name == "backspace")
        {
            // A press is accepted only while no earlier press effect is running, which debounces
            // repeated taps within 0.3 s.
            if (CClick == null)
            {
                OnClickSetScale(goClick);
                Backspace();
            }
        }
        else
        if (goClick.name == "question")
        {
            if (CClick == null)
            {
                OnClickSetScale(goClick);
                Question();
            }
        }
        else
        if (goClick.name == "refr")
        {
            if (CClick == null)
            {
                OnClickSetScale(goClick);
                Refr();
            }
        }
    }
    /// <summary>
    /// Shrinks the button by a factor of 1.3, for example from 1.9 to about 1.46. It stores the
    /// original scale and a 0.3 s countdown in CClick for Update to undo.
    /// </summary>
    private static void OnClickSetScale(GameObject goClick)
    {
        var scale = goClick.transform.localScale;
        goClick.transform.localScale = new Vector3(scale.x / 1.3f, scale.y / 1.3f, scale.y);
        CClick = new TreeNode { Key = goClick, Value = 0.3f, Attribute = scale };
    }
    #endregion

    #region Функции для работы с пиктограммами

    // Создание пиктограмм
    private static void CreatePiko()
    {
        // Each arrow is built once here. Later code only moves these sprites between their pad
        // position and posHeapPiko, without creating or destroying them.
        CreateUpPiko();
        CreateDownPiko();
        CreateRightPiko();
        CreateLeftPiko();
    }
    /// <summary>
    /// Shows the pad with every arrow unpressed; the fONPiko guard makes a second call do nothing.
    /// </summary>
    private static void ONPiko()
    {
        if (fONPiko)
        {
            return;
        }
        OFFUpPiko();
        OFFDownPiko();
        OFFRightPiko();
        OFFLeftPiko();
        fONPiko = true;
    }
    /// <summary>
    /// Hides the pad by parking all sixteen stroke sprites at posHeapPiko, and does nothing if the
    /// pad is already hidden. The direction flags are left as they are.
    /// </summary>
    private static void OFFPiko()
    {
        if (!fONPiko)
        {
            return;
        }
        pikoUp1onGO.transform.position = posHeapPiko;
        pikoUp2onGO.transform.position = posHeapPiko;
        pikoUp1offGO.transform.position = posHeapPiko;
        pikoUp2offGO.transform.position = posHeapPiko;
        pikoDown1onGO.transform.position = posHeapPiko;
        pikoDown2onGO.transform.position = posHeapPiko;
        pikoDown1offGO.transform.position = posHeapPiko;
        pikoDown2offGO.transform.position = posHeapPiko;
        pikoRight1onGO.transform.position = posHeapPiko;
        pikoRight2onGO.transform.position = posHeapPiko;
        pikoRight1offGO.transform.position = posHeapPiko;
        pikoRight2offGO.transform.position = posHeapPiko;
        pikoLeft1onGO.transform.position = posHeapPiko;
        pikoLeft2onGO.transform.position = posHeapPiko;
        pikoLeft1offGO.transform.position = posHeapPiko;
        pikoLeft2offGO.transform.position = posHeapPiko;
        fONPiko = false;
    }
    // Сканирование пиктограмы на нажатие
    private static void ScanPiko(Vector3 posScan)
    {
        // Нажатие верх
        if (posScan.x > (xPiko - 0.75) &&
            posScan.x < (xPiko + 0.75) &&
            posScan.y > (yPiko + 0.75) &&
            posScan.y < (yPiko + 2.25))
        {
            // Regions are measured from the pad centre (xPiko, yPiko) = (0, -2.75). Up covers x in
            // (-0.75, 0.75) and y in (-2.0, -0.5); down has the same width with y in (-5.0, -3.5).
            // Left and right span 1.5 either side of the centre in y, and 0.75 to 2.25 from the
            // centre in x. A hit clears the other three flags and lights only that arrow. A press
            // between regions, such as the centre, matches none of them and changes nothing.
            fUp = true;
            fDown = false;
            fRight = false;
            fLeft = false;
            ONUpPiko();
            OFFDownPiko();
            OFFRightPiko();
            OFFLeftPiko();
            return;
        }

        // Нажатие вниз
        if (posScan.x > (xPiko - 0.75) &&
            posScan.x < (xPiko + 0.75) &&
            posScan.y > (yPiko - 2.25) &&
            posScan.y < (yPiko - 0.75))
        {
            fUp = false;
            fDown = true;
            fRight = false;
            fLeft = false;
            OFFUpPiko();
            ONDownPiko();
            OFFRightPiko();
            OFFLeftPiko();
            return;
        }
        // Нажатие лево
        if (posScan.x > (xPiko - 2.25) &&
            posScan.x < (xPiko - 0.75) &&
            posScan.y > (yPiko - 1.5) &&
            posScan.y < (yPiko + 1.5))
        {
            fUp = false;
            fDown = false;
            fRight = false;
            fLeft = true;
            OFFUpPiko();
            OFFDownPiko();
            OFFRightPiko();
            ONLeftPiko();
            return;
        }
        // Нажатие право
        if (posScan.x < (xPiko + 2.25) &&
            posScan.x > (xPiko + 0.75) &&
            posScan.y > (yPiko - 1.5) &&
            posScan.y < (yPiko + 1.5))
        {
            fUp = false;
            fDown = false;
            fRight = true;
            fLeft = false;
            OFFUpPiko();
            OFFDownPiko();
            ONRightPiko();
            OFFLeftPiko();
        }
    }

    // Создание пиктограммы стрелки вверх ↑
    private static void CreateUpPiko()
    {
        // The pressed-look strokes start parked at posHeapPiko and come into view only through
        // ONUpPiko; the unpressed strokes below are placed on the pad straight away.
        pikoUp1onGO = SpriteFactory.CreateSprite("pikoUp1on", SpriteFactory.ColorClick, posHeapPiko, lLinePiko, tLinePiko, false);
        // Two strokes tilted +45 and -45 degrees, set 0.375 either side of the centre line, form
        // the arrow head. The other three arrows reuse this pattern with the angles or offsets
        // swapped.
        pikoUp1onGO.transform.Rotate(0f, 0f, 45f);
        pikoUp2onGO = SpriteFactory.CreateSprite("pikoUp2on", SpriteFactory.ColorClick, posHeapPiko, lLinePiko, tLinePiko, false);
        pikoUp2onGO.transform.Rotate(0f, 0f, -45f);
        // OFF
        pikoUp1offGO = SpriteFactory.CreateSprite("pikoUp1off", SpriteFactory.ColorDarkBlue, new Vector3(xPiko - 0.375F, yPiko + 1.125F, zPiko), lLinePiko, tLinePiko, false);
        pikoUp1offGO.transform.Rotate(0f, 0f, 45f);
        pikoUp2offGO = SpriteFactory.CreateSprite("pikoUp2off", SpriteFactory.ColorDarkBlue, new Vector3(xPiko + 0.375F, yPiko + 1.125F, zPiko), lLinePiko, tLinePiko, false);
        pikoUp2offGO.transform.Rotate(0f, 0f, -45f);
    }
    // Установка пиктограммы стрелки вверх ↑ ON
    private static void ONUpPiko()
    {
        // Скрытие пиктограммы стрелки вверх ↑ OFF
        pikoUp1offGO.transform.position = posHeapPiko;
        pikoUp2offGO.transform.position = posHeapPiko;
        // Visibility is swapped by position: the unpressed pair goes off-screen and the pressed
        // pair takes exactly the spot it left, so the arrow appears to change colour in place.
        pikoUp1onGO.transform.position = new Vector3(xPiko - 0.375F, yPiko + 1.125F, zPiko);
        pikoUp2onGO.transform.position = new Vector3(xPiko + 0.375F, yPiko + 1.125F, zPiko);
    }
    // Установка пиктограммы стрелки вверх ↑ OFF
    private static void OFFUpPiko()
    {
        // Скрытие пиктограммы стрелки вверх ↑ ON
        pikoUp1onGO.transform.position = posHeapPiko;
        pikoUp2onGO.transform.position = posHeapPiko;
        pikoUp1offGO.transform.position = new Vector3(xPiko - 0.375F, yPiko + 1.125F, zPiko);
        pikoUp2offGO.transform.position = new Vector3(xPiko + 0.375F, yPiko + 1.125F, zPiko);
    }

    // Создание пиктограммы стрелки вниз ↓
    private static void CreateDownPiko()
    {
        pikoDown1onGO = SpriteFactory.CreateSprite("pikoDown1on", SpriteFactory.ColorClick, posHeapPiko, lLinePiko, tLinePiko, false);
        pikoDown1onGO.transform.Rotate(0f, 0f, -45f);
        pikoDown2onGO = SpriteFactory.CreateSprite("pikoDown2on", SpriteFactory.ColorClick, posHeapPiko, lLinePiko, tLinePiko, false);
        pikoDown2onGO.transform.Rotate(0f, 0f, 45f);
        // OFF
        pikoDown1offGO = SpriteFactory.CreateSprite("pikoDown1off", SpriteFactory.ColorDarkBlue, new Vector3(xPiko - 0.375F, yPiko - 1.125F, zPiko), lLinePiko, tLinePiko, false);
        pikoDown1offGO.transform.Rotate(0f, 0f, -45f);
        pikoDown2offGO = SpriteFactory.CreateSprite("pikoDown2off", SpriteFactory.ColorDarkBlue, new Vector3(xPiko + 0.375F, yPiko - 1.125F, zPiko), lLinePiko, tLinePiko, false);
        pikoDown2offGO.transform.Rotate(0f, 0f, 45f);
    }
    // Установка пиктограммы стрелки вниз ↓ ON
    private static void ONDownPiko()
    {
        // Скрытие пиктограммы стрелки вниз ↓ OFF
        pikoDown1offGO.transform.position = posHeapPiko;
        pikoDown2offGO.transform.position = posHeapPiko;
        pikoDown1onGO.transform.position = new Vector3(xPiko - 0.375F, yPiko - 1.125F, zPiko);
        pikoDown2onGO.transform.position = new Vector3(xPiko + 0.375F, yPiko - 1.125F, zPiko);
    }
    // Установка пиктограммы стрелки вниз ↓ OFF
    private static void OFFDownPiko()
    {
        // Скрытие пиктограммы стрелки вниз ↓ ON
        pikoDown1onGO.transform.position = posHeapPiko;
        pikoDown2onGO.transform.position = posHeapPiko;
        pikoDown1offGO.transform.position = new Vector3(xPiko - 0.375F, yPiko - 1.125F, zPiko);
        pikoDown2offGO.transform.position = new Vector3(xPiko + 0.375F, yPiko - 1.125F, zPiko);
    }

    // Создание пиктограммы стрелки вправо →
    private static void CreateRightPiko()
    {
        pikoRight1onGO = SpriteFactory.CreateSprite("pikoRight1on", SpriteFactory.ColorClick, posHeapPiko, lLinePiko, tLinePiko, false);
        pikoRight1onGO.transform.Rotate(0f, 0f, -45f);
        pikoRight2onGO = SpriteFactory.CreateSprite("pikoRight2on", SpriteFactory.ColorClick, posHeapPiko, lLinePiko, tLinePiko, false);
        pikoRight2onGO.transform.Rotate(0f, 0f, 45f);
        // OFF
        pikoRight1offGO = SpriteFactory.CreateSprite("pikoRight1off", SpriteFactory.ColorDarkBlue, new Vector3(xPiko + 1.125F, yPiko + 0.375F, zPiko), lLinePiko, tLinePiko, false);
        pikoRight1offGO.transform.Rotate(0f, 0f, -45f);
        pikoRight2offGO = SpriteFactory.CreateSprite("pikoRight2off", SpriteFactory.ColorDarkBlue, new Vector3(xPiko + 1.125F, yPiko - 0.375F, zPiko), lLinePiko, tLinePiko, false);
        pikoRight2offGO.transform.Rotate(0f, 0f, 45f);
    }
    // Установка пиктограммы стрелки вправо → ON
    private static void ONRightPiko()
    {
        pikoRight1offGO.transform.position = posHeapPiko;
        pikoRight2offGO.transform.position = posHeapPiko;
        pikoRight1onGO.transform.position = new Vector3(xPiko + 1.125F, yPiko + 0.375F, zPiko);
        pikoRight2onGO.transform.position = new Vector3(xPiko + 1.125F, yPiko - 0.375F, zPiko);
    }
    // Установка пиктограммы стрелки вправо → OFF
    private static void OFFRightPiko()
    {
        pikoRight1onGO.transform.position = posHeapPiko;
        pikoRight2onGO.transform.position = posHeapPiko;
        pikoRight1offGO.transform.position = new Vector3(xPiko + 1.125F, yPiko + 0.375F, zPiko);
        pikoRight2offGO.transform.position = new Vector3(xPiko + 1.125F, yPiko - 0.375F, zPiko);
    }

    // Создание пиктограммы стрелки влево ←
    private static void CreateLeftPiko()
    {
        pikoLeft1onGO = SpriteFactory.CreateSprite("pikoLeft1on", SpriteFactory.ColorClick, posHeapPiko, lLinePiko, tLinePiko, false);
        pikoLeft1onGO.transform.Rotate(0f, 0f, 45f);
        pikoLeft2onGO = SpriteFactory.CreateSprite("pikoLeft2on", SpriteFactory.ColorClick, posHeapPiko, lLinePiko, tLinePiko, false);
        pikoLeft2onGO.transform.Rotate(0f, 0f, -45f);
        // OFF
        pikoLeft1offGO = SpriteFactory.CreateSprite("pikoLeft1off", SpriteFactory.ColorDarkBlue, new Vector3(xPiko - 1.125F, yPiko + 0.375F, zPiko), lLinePiko, tLinePiko, false);
        pikoLeft1offGO.transform.Rotate(0f, 0f, 45f);
        pikoLeft2offGO = SpriteFactory.CreateSprite("pikoLeft2off", SpriteFactory.ColorDarkBlue, new Vector3(xPiko - 1.125F, yPiko - 0.375F, zPiko), lLinePiko, tLinePiko, false);
        pikoLeft2offGO.transform.Rotate(0f, 0f, -45f);
    }
    // Установка пиктограммы стрелки влево ← ON
    private static void ONLeftPiko()
    {
        pikoLeft1offGO.transform.position = posHeapPiko;
        pikoLeft2offGO.transform.position = posHeapPiko;
        pikoLeft1onGO.transform.position = new Vector3(xPiko - 1.125F, yPiko + 0.375F, zPiko);
        pikoLeft2onGO.transform.position = new Vector3(xPiko - 1.125F, yPiko - 0.375F, zPiko);
    }
    // Установка пиктограммы стрелки влево ← OFF
    private static void OFFLeftPiko()
    {
        pikoLeft1onGO.transform.position = posHeapPiko;
        pikoLeft2onGO.transform.position = posHeapPiko;
        pikoLeft1offGO.transform.position = new Vector3(xPiko - 1.125F, yPiko + 0.375F, zPiko);
        pikoLeft2offGO.transform.position = new Vector3(xPiko - 1.125F, yPiko - 0.375F, zPiko);
    }
    #endregion

    #region block
    /// <summary>
    /// Advances the player one cell per step while a direction flag is set, at most once every
    /// Black_speed_ms milliseconds. The new position is snapped to a cell centre and passed to
    /// AddBlock, and a false result marks the loss and sets stop.
    /// </summary>
    private static void MoveBlack()
    {
        if (stop)
        {
            return;
        }
        // Нажат флаг движения
        if (fRight || fLeft || fUp || fDown)
        {
            // Ускорение клика
            if (((DateTime)(CClickArrow.Attribute)).AddMilliseconds(Black_speed_ms) > DateTime.Now)
            {
                // With Black_speed_ms = 160 at 60 fps, a held flag lets a step through about every
                // tenth frame. The timestamp is renewed before the bounds test, so a move that is
                // then blocked still uses up its slot.
                return;
            }
            CClickArrow.Attribute = DateTime.Now;
            // Движение
            var posBlack = blackGO.transform.position;
            // Only one axis moves per step. When several flags are set, right wins over left, left
            // over up, and up over down.
            if (fRight)
            {
                posBlack.x += d;
            }
            else if (fLeft)
            {
                posBlack.x -= d;
            }
            else if (fUp)
            {
                posBlack.y += d;
            }
            else if (fDown)
            {
                posBlack.y -= d;
            }

            // Ограничения шарика
            if (posBlack.x > (minXPanel - 0.1F) && posBlack.x < (maxXPanel + 0.1F) && // пр, лф
                posBlack.y > (minYPanel - 0.1F) && posBlack.y < (maxYPanel + 0.1F)) // вр, нж
            {

                // Snaps to the cell whose centre lies within half a cell, which removes float
                // drift. A move outside the bounds above is dropped, and the ball stays where it
                // is.
                foreach (var pos in LstPosPanel)
                {
                    if (posBlack.x > (pos.x - d_2) && posBlack.x < (pos.x + d_2) &&
                        posBlack.y > (pos.y - d_2) && posBlack.y < (pos.y + d_2))
                    {
                        blackGO.transform.position = new Vector3(pos.x, pos.y, zBlack);
                        break;
                    }
                }
                // posBlack is the previous snapped centre plus one step, so it already lies on a
                // cell centre up to float rounding.
                if (!AddBlock(posBlack))
                {
                    SetBlack_red();
                    stop = true;
                }
            }
        }
    }

    // Проверка движения блока
    private static bool AddBlock(Vector3 posBlack)
    {
        // Decides what entering a cell means. A cell on the unfinished trail returns false, ending
        // the round. A cell holding a fixed block returns true and empties CLstBlockTemp, leaving
        // the trail just laid as permanent blocks in CLstBlock. The trail test must come first,
        // because trail blocks are also in CLstBlock.
        foreach (var item in CLstBlockTemp.Children)
        {
            var posBlockTemp = ((GameObject)(item.Key)).transform.position;
            if (posBlack.x < posBlockTemp.x + d_2 && posBlack.x > posBlockTemp.x - d_2 &&
                posBlack.y < posBlockTemp.y + d_2 && posBlack.y > posBlockTemp.y - d_2)
            {
                return false;
            }
        }
        foreach (var item in CLstBlock.Children)
        {
            var posBlock = ((GameObject)(item.Key)).transform.position;
            if (posBlack.x < posBlock.x + d_2 && posBlack.x > posBlock.x - d_2 &&
                posBlack.y < posBlock.y + d_2 && posBlack.y > posBlock.y - d_2)
            {
                CLstBlockTemp.Children.Clear();
                return true; // Did it!
            }
        }
        // Any other cell gets a pooled block that joins both lists, so it is at once a wall for
        // the reds and a trail cell that ends the round if the player crosses it.
        var CBlock = FromHeapBlock(new Vector3(posBlack.x, posBlack.y, zBlock));
        CLstBlock.Child = CBlock;
        CLstBlockTemp.Child = CBlock;
        return true;
    }
    #endregion

    #region red
    // Запуск red
    private static void MoveReds()
    {
        // Launches each red still marked Title "0" from red_startpos at the grid centre, then
        // moves it. Value and Attribute are the x and y velocity factors, each of size 1.02 to
        // 1.48 with fixed signs per ball. The five therefore start diagonally: red0 (+,+), red1
        // (-,-), red2 (-,+), red3 and red4 (+,-).
        if (stop)
        {
            return;
        }
        // Красный 0
        if (Cred0.Title == "0")
        {
            Cred0.Title = "1";
            Cred0.Value = Random.Range(1.02F, 1.48F);
            Cred0.Attribute = Random.Range(1.02F, 1.48F);
            ((GameObject)(Cred0.Key)).transform.position = red_startpos;
        }
        // MoveRed runs every frame for every red, whether it was launched this frame or earlier.
        MoveRed(Cred0);
        // Красный 1
        if (Cred1.Title == "0")
        {
            Cred1.Title = "1";
            Cred1.Value = -Random.Range(1.02F, 1.48F);
            Cred1.Attribute = -Random.Range(1.02F, 1.48F);
            ((GameObject)(Cred1.Key)).transform.position = red_startpos;
        }
        MoveRed(Cred1);
        // Красный 2
        if (Cred2.Title == "0")
        {
            Cred2.Title = "1";
            Cred2.Value = -Random.Range(1.02F, 1.48F);
            Cred2.Attribute = Random.Range(1.02F, 1.48F);
            ((GameObject)(Cred2.Key)).transform.position = red_startpos;
        }
        MoveRed(Cred2);
        // Красный 3
        if (Cred3.Title == "0")
        {
            Cred3.Title = "1";
            Cred3.Value = Random.Range(1.02F, 1.48F);
            Cred3.Attribute = -Random.Range(1.02F, 1.48F);
            ((GameObject)(Cred3.Key)).transform.position = red_startpos;
        }
        MoveRed(Cred3);
        // Красный 4
        if (Cred4.Title == "0")
        {
            Cred4.Title = "1";
            Cred4.Value = Random.Range(1.02F, 1.48F);
            Cred4.Attribute = -Random.Range(1.02F, 1.48F);
            ((GameObject)(Cred4.Key)).transform.position = red_startpos;
        }
        MoveRed(Cred4);
    }
    // Движение Cred
    private static void MoveRed(TreeNode Cred)
    {
        // Moves one red by delta times its velocity and reflects it off any block within 0.21 of
        // the new position. On a hit the new position is not saved, so the ball stays at its last
        // free spot and leaves on the reversed component next frame. Children[0] records where the
        // last bounce happened, so a bounce that repeats at one spot can be broken.
        var goRed = ((GameObject)(Cred.Key));
        var posRed = goRed.transform.position;
        // Красный шар попал на временную дорогу зеленого шарика
        if (CheckBlockTemp(posRed))
        {
            // The loss check runs on the current position, before the red moves.
            SetBlack_red();
            stop = true;
            return;
        }
        // Example: red_speed 1, Value 1.2 and a 0.02 s frame give an x step of 0.024.
        var delta = Time.deltaTime * red_speed;
        posRed.x =
        posRed.x + delta * (float)Cred.Value;
        posRed.y =
        posRed.y + delta * (float)Cred.Attribute;
        foreach (var item in CLstBlock.Children)
        {
            var posBlock = ((GameObject)(item.Key)).transform.position;
            if (posRed.x > posBlock.x - 0.21f && posRed.x < posBlock.x + 0.21f &&
                posRed.y > posBlock.y - 0.21 && posRed.y < posBlock.y + 0.21f)
            {
                // The larger offset picks the side that was hit. dx 0.15 against dy 0.05 means a
                // side contact, so x reverses; otherwise y reverses.
                var dx = Math.Abs(posRed.x - posBlock.x);
                var dy = Math.Abs(posRed.y - posBlock.y);
                // Первое попадание
                if (Cred.Children.Count == 0)
                {
                    if (dx > dy)
                    {
                        Cred.Value = -(float)(Cred.Value);
                    }
                    else
                    {
                        Cred.Attribute = -(float)(Cred.Attribute);
                    }
                    // The child's Value and Attribute store the x and y of the spot where this
                    // bounce happened, tagged "n".
                    Cred.Child = new TreeNode { Title = "n", Value = goRed.transform.position.x, Attribute = goRed.transform.position.y };
                    return;
                }
                var preX_preY = Cred.Children[0]; // Title, Value - X, Attribute - Y
                // Второе попадание
                if (Math.Round((float)(preX_preY.Value), 2) == Math.Round(goRed.transform.position.x, 2) &&
                    Math.Round((float)(preX_preY.Attribute), 2) == Math.Round(goRed.transform.position.y, 2))
                {
                    // A hit at the same spot, rounded to 0.01, means the last reversal did not
                    // free the ball. The code then alternates between reversing x (recording "l")
                    // and reversing y (recording "n") until the ball gets away.
                    if (preX_preY.Title == "n")
                    {
                        Cred.Value = -(float)(Cred.Value);
                        Cred.Attribute = +(float)(Cred.Attribute);
                        Cred.Children[0] = new TreeNode { Title = "l", Value = goRed.transform.position.x, Attribute = goRed.transform.position.y };
                    }
                    else
                    {
                        Cred.Value = +(float)(Cred.Value);
                        Cred.Attribute = -(float)(Cred.Attribute);
                        Cred.Children[0] = new TreeNode { Title = "n", Value = goRed.transform.position.x, Attribute = goRed.transform.position.y };
                    }
                    return;
                }
                // Последующие попадания
                if (dx > dy)
                {
                    Cred.Value = -(float)(Cred.Value);
                }
                else
                {
                    Cred.Attribute = -(float)(Cred.Attribute);
                }
                // Any other hit overwrites the record with "n" at the current spot.
                Cred.Children[0] = new TreeNode { Title = "n", Value = goRed.transform.position.x, Attribute = goRed.transform.position.y };
                return;
            }
        }
        // Reached only when no block was hit; this is the one place where a red's move is stored.
        goRed.transform.position = posRed;
    }
    // Проверка красного шара о временную дорогу зеленого шарика
    private static bool CheckBlockTemp(Vector3 posRed)
    {
        // Uses the full cell size d as the half-width, wider than the 0.21 bounce box. A red
        // drawing near a fresh trail block is therefore normally caught as a loss before it could
        // bounce off it.
        foreach (var item in CLstBlockTemp.Children)
        {
            var posBlock = ((GameObject)(item.Key)).transform.position;
            if (posRed.x > posBlock.x - d && posRed.x < posBlock.x + d &&
                posRed.y > posBlock.y - d && posRed.y < posBlock.y + d)
            {
                return true;
            }
        }
        return false;
    }
    // Проверка на изолированый шарик
    private static void CheckAloneRed()
    {
        // Every few seconds, counts the reds that cannot reach another red through empty cells and
        // sets red_speed from that count. One isolated red gives 1.2, two give 1.4, three 1.6,
        // four 1.8, and five end the round as a win. A count of 0 leaves the speed unchanged.
        if (stop)
        {
            return;
        }
        // Compares the Seconds component of the elapsed TimeSpan, so the body runs once that
        // component reaches 4.
        if ((DateTime.Now - dtCheckAlone).Seconds < 4)
        {
            return;
        }
        dtCheckAlone = DateTime.Now;
        int lCountAlone = 0; // Кол-во изолированых шариков
        // Each CMap cell has Title null for empty, "block", or "red" with the ball's TreeNode in
        // Value. Cells are in the same order as LstPosPanel.
        var CMap = CreateMap(); // Создаем карту
        // Сканируем карту
        for (int i_mainCMap = 0; i_mainCMap < CMap.Children.Count; i_mainCMap++)
        {
            if (CMap.Children[i_mainCMap].Title == "red")
            {
                // A red once marked alone keeps the text "alone" and is counted without a search;
                // Refr resets text to null.
                if (((TreeNode)(CMap.Children[i_mainCMap].Value)).text == "alone")
                {
                    lCountAlone++;
                }
                else
                {
                    // Retitling this cell to "red_" for the search keeps the starting red from
                    // counting itself as a reachable red.
                    CMap.Children[i_mainCMap].Title = "red_";
                    if (CheckAloneRed(CMap, i_mainCMap))
                    {
                        ((TreeNode)(CMap.Children[i_mainCMap].Value)).text = "alone";
                        lCountAlone++;
                    }
                    CMap.Children[i_mainCMap].Title = "red";
                    // Flood-fill marks are cleared after each red, so the next search can walk the
                    // same empty cells again.
                    foreach (var item in CMap.Children)
                    {
                        if (item.Title == "check")
                        {
                            item.Title = null;
                        }
                    }
                }
            }
        }
        if (lCountAlone == 1)
        {
            red_speed = 1.2F;
        }
        else
        if (lCountAlone == 2)
        {
            red_speed = 1.4F;
        }
        else
        if (lCountAlone == 3)
        {
            red_speed = 1.6F;
        }
        else
        if (lCountAlone == 4)
        {
            red_speed = 1.8F;
        }
        else
        if (lCountAlone == 5)
        {
            stop = true;
            SpriteFactory.ONwin();
        }
    }
    // Поиск путей о заданный i не равный красный, red
    private static bool CheckAloneRed(TreeNode CMap, int i)
    {
        // Направо
        if (Find(CMap, i + 1))
        {
            return false;
        }
        // Налево
        if (Find(CMap, i - 1))
        {
            return false;
        }
        // Вниз
        if (Find(CMap, i + widthPanel))
        {
            return false;
        }
        // Вверх
        if (Find(CMap, i - widthPanel))
        {
            return false;
        }
        // Reached, meaning alone, only when the searches from all four neighbours fail to reach a
        // "red" cell.
        return true;
    }
    // Проверка на красный
    private static bool Find(TreeNode CMap, int i_root)
    {
        // Depth-first flood fill. A "red" cell is a hit; an empty cell is marked "check" and
        // expanded right, left, down and up. Blocks, "red_" and already checked cells end that
        // branch. For example, a red in a pocket bounded by trail blocks finds no other "red" and
        // is counted alone.
        if (CMap.Children[i_root].Title == "red") // Найден red
        {
            return true;
        }
        else
        if (CMap.Children[i_root].Title == null) // Найден черный участок
        {
            // Marking a cell before recursing stops the walk from revisiting it and looping
            // between neighbours.
            CMap.Children[i_root].Title = "check";
            // Направо
            if (Find(CMap, i_root + 1))
            {
                return true;
            }
            // Налево
            if (Find(CMap, i_root - 1))
            {
                return true;
            }
            // Вниз
            if (Find(CMap, i_root + widthPanel))
            {
                return true;
            }
            // Вверх
            if (Find(CMap, i_root - widthPanel))
            {
                return true;
            }
        }
        return false;
    }
    // Создаем карту блоков
    private static TreeNode CreateMap()
    {
        // A fresh map is built on every check from LstPosPanel, so map index i is the same cell as
        // LstPosPanel[i].
        TreeNode CMap = new TreeNode();
        foreach (var item in LstPosPanel)
        {
            CMap.Child = new TreeNode { Attribute = item };
        }
        // Добавление блоков на карту
        AddBlockToMap(CMap);
        // Добавление reds на карту
        AddRedToMap(Cred0, CMap);
        AddRedToMap(Cred1, CMap);
        AddRedToMap(Cred2, CMap);
        AddRedToMap(Cred3, CMap);
        AddRedToMap(Cred4, CMap);
        return CMap;
    }
    // Добавление всех блоков на карту
    private static void AddBlockToMap(TreeNode CMap)
    {
        foreach (var item in CLstBlock.Children)
        {
            var posBlock = ((GameObject)(item.Key)).transform.position;
            foreach (var itemMap in CMap.Children)
            {
                var posMap = (Vector2)(itemMap.Attribute);
                // Matches by coordinates rounded to 0.01, because block positions come from
                // repeated float additions of d. Overlapping wall blocks simply mark the same cell
                // twice.
                if (Math.Round(posMap.x, 2) == Math.Round(posBlock.x, 2) && Math.Round(posMap.y, 2) == Math.Round(posBlock.y, 2))
                {
                    itemMap.Title = "block";
                    break;
                }
            }
        }
    }
    // Добавление красного шара на карту
    private static void AddRedToMap(TreeNode CRed, TreeNode CMap)
    {
        // A red marks the cell whose centre is within half a cell of it. If two reds share a cell,
        // the one added later owns it.
        var posRed = ((GameObject)(CRed.Key)).transform.position;
        foreach (var item in CMap.Children)
        {
            var posMap = (Vector2)(item.Attribute);
            if (posRed.x > posMap.x - d_2 &&
                posRed.x < posMap.x + d_2 &&
                posRed.y > posMap.y - d_2 &&
                posRed.y < posMap.y + d_2)
            {
                item.Title = "red";
                item.Value = CRed;
                break;
            }
        }
    }
    #endregion

    #region purple
    // Запуск purple
    private static void MovePurples()
    {
        // Uses the same launch scheme as the reds, but each purple starts at one of the two purple
        // start points inside the side walls and moves at purple_speed.
        if (stop)
        {
            return;
        }
        // Фиолетовый меняющийся 0
        if (Cpurple0.Title == "0")
        {
            Cpurple0.Title = "1";
            Cpurple0.Value = Random.Range(1.02F, 1.48F);
            Cpurple0.Attribute = Random.Range(1.02F, 1.48F);
            ((GameObject)(Cpurple0.Key)).transform.position = GetPurpleStartpos();
        }
        MovePurple(Cpurple0);
        // Фиолетовый линейный 1
        if (Cpurple1.Title == "0")
        {
            Cpurple1.Title = "1";
            Cpurple1.Value = Random.Range(1.02F, 1.48F);
            Cpurple1.Attribute = -Random.Range(1.02F, 1.48F);
            ((GameObject)(Cpurple1.Key)).transform.position = GetPurpleStartpos();
        }
        MovePurple(Cpurple1);
        // Фиолетовый линейный 2
        if (Cpurple2.Title == "0")
        {
            Cpurple2.Title = "1";
            Cpurple2.Value = Random.Range(1.02F, 1.48F);
            Cpurple2.Attribute = -Random.Range(1.02F, 1.48F);
            ((GameObject)(Cpurple2.Key)).transform.position = GetPurpleStartpos();
        }
        MovePurple(Cpurple2);
    }
    // Движение Cpurple
    private static void MovePurple(TreeNode Cpurple)
    {
        // Purples travel only over blocks: a move is stored only if the new position lies within
        // 0.13 of some block. Otherwise the ball stays put and reverses, using Children[0] as
        // MoveRed does to break repeats at one spot. Touching the player's cell ends the round.
        var goPurple = ((GameObject)(Cpurple.Key));
        var posPurple = goPurple.transform.position;
        // У шарика три пути смертей)
        // Не попадание в зеленый шарик
        var posBlack = blackGO.transform.position;
        if (posPurple.x > posBlack.x - d_2 && posPurple.x < posBlack.x + d_2 &&
            posPurple.y > posBlack.y - d_2 && posPurple.y < posBlack.y + d_2)
        {
            SetBlack_red();
            stop = true;
            return;
        }
        // Полет как попало
        var delta = Time.deltaTime * purple_speed;
        posPurple.x =
        posPurple.x + delta * (float)Cpurple.Value;
        posPurple.y =
        posPurple.y + delta * (float)Cpurple.Attribute;
        // Столкновение с блоком
        foreach (var item in CLstBlock.Children)
        {
            var posBlock = ((GameObject)(item.Key)).transform.position;
            if (posPurple.x < posBlock.x + 0.13f && posPurple.x > posBlock.x - 0.13f &&
                posPurple.y < posBlock.y + 0.13f && posPurple.y > posBlock.y - 0.13f)
            {
                // Over a block, the move is stored and the purple keeps its velocity.
                goPurple.transform.position = posPurple;
                return;
            }
        }
        // Движение
        if (Cpurple.Children.Count == 0) // Нет данных зин блоках
        {
            // The first time the ball would leave the blocks, x reverses and the spot is recorded.
            Cpurple.Value = -(float)(Cpurple.Value);
            Cpurple.Attribute = +(float)(Cpurple.Attribute);
            Cpurple.Child = new TreeNode { Title = "n", Value = goPurple.transform.position.x, Attribute = goPurple.transform.position.y };
            return;
        }
        // Stuck at the same rounded spot: the code alternates between reversing x and reversing y,
        // as in MoveRed.
        var preX_preY = Cpurple.Children[0]; // Title, Value - X, Attribute - Y
        if (Math.Round((float)(preX_preY.Value), 2) == Math.Round(goPurple.transform.position.x, 2) &&
                Math.Round((float)(preX_preY.Attribute), 2) == Math.Round(goPurple.transform.position.y, 2))
        {
            if (preX_preY.Title == "n")
            {
                Cpurple.Value = -(float)(Cpurple.Value);
                Cpurple.Attribute = +(float)(Cpurple.Attribute);
                Cpurple.Children[0] = new TreeNode { Title = "l", Value = goPurple.transform.position.x, Attribute = goPurple.transform.position.y };
            }
            else
            {
                Cpurple.Value = +(float)(Cpurple.Value);
                Cpurple.Attribute = -(float)(Cpurple.Attribute);
                Cpurple.Children[0] = new TreeNode { Title = "n", Value = goPurple.transform.position.x, Attribute = goPurple.transform.position.y };
            }
            return;
        }
        // Последующие попадания
        Cpurple.Value = -(float)(Cpurple.Value);
        Cpurple.Attribute = +(float)(Cpurple.Attribute);
        // Any other attempt to leave the blocks reverses x only and records the current spot with
        // "n".
        Cpurple.Children[0] = new TreeNode { Title = "n", Value = goPurple.transform.position.x, Attribute = goPurple.transform.position.y };
    }
    #endregion

    #region const_pos
    // Создание панельных координат
    private static void CreateLstPosPanel()
    {
        // Cells are generated row-major from the top-left. Cell (row 2, column 3) has index 43 and
        // centre (-2.375 + 0.75, 4.2 - 0.5) = (-1.625, 3.7). The Vector3 is stored as a Vector2,
        // which drops z.
        for (int i_y = 0; i_y < heightPanel; i_y++)
        {
            for (int i_x = 0; i_x < widthPanel; i_x++)
            {
                LstPosPanel.Add(new Vector3(xPanel + d * i_x, yPanel - d * i_y));
            }
        }
    }
    // Создание начальных позиций блоков
    private static void CreateLstBlock()
    {
        // (20x37 блоков) размер панели
        List<Vector3> LstPos = new List<Vector3>();
        // (20 блоков) верхний слой блоков
        for (int i = 0; i < widthPanel; i++)
        {
            // Walls are bands two cells thick on every side: rows 0 and 1 here, rows 35 and 36 at
            // -4.55 and -4.8, and columns at ±2.375 and ±2.125. Where a row band meets a column
            // band the cell is listed twice, so 228 positions cover 212 cells.
            LstPos.Add(new Vector3(xPanel + d * i, yPanel, zBlock));
            LstPos.Add(new Vector3(xPanel + d * i, yPanel - d, zBlock));
        }
        // (20 блоков) нижний слой блоков
        for (int i = 0; i < widthPanel; i++)
        {
            LstPos.Add(new Vector3(xPanel + d * i, -4.55f, zBlock));
            LstPos.Add(new Vector3(xPanel + d * i, -4.8f, zBlock));
        }
        // (37 блоков) левый слой блоков
        for (int i = 0; i < heightPanel; i++)
        {
            LstPos.Add(new Vector3(xPanel, yPanel - d * i, zBlock));
            LstPos.Add(new Vector3(-2.125f, yPanel - d * i, zBlock));
        }
        // (37 блоков) правый слой блоков
        for (int i = 0; i < heightPanel; i++)
        {
            LstPos.Add(new Vector3(2.125f, yPanel - d * i, zBlock));
            LstPos.Add(new Vector3(maxXPanel, yPanel - d * i, zBlock));
        }
        // Each position draws a block from the pool and adds it to CLstBlock as a fixed wall.
        FromHeapLstBlock(LstPos);
    }
    // Создание блоков стен
    private static void FromHeapLstBlock(List<Vector3> LstPos)
    {
        for (int i = 0; i < LstPos.Count; i++)
        {
            CLstBlock.Child = FromHeapBlock(LstPos[i]);
        }
    }
    #endregion

    #region heap
    // Создание блоков из кучи
    private static TreeNode FromHeapBlock(Vector3 pos)
    {
        // Reuses the first pooled block marked free (Title "0"). Only when none is free is a new
        // sprite created, named "block" plus the current pool size so that names stay distinct.
        foreach (var item in CHeapBlock.Children)
        {
            if (item.Title == "0")
            {
                item.Title = "1";
                ((GameObject)(item.Key)).transform.position = pos;
                return item;
            }
        }
        var nameBlock = "block" + CHeapBlock.Children.Count;
        var CBlock = new TreeNode { text = nameBlock, Title = "1", Key = SpriteFactory.CreateSprite(nameBlock, Res.block, pos, s, false) };
        CHeapBlock.Child = CBlock;
        return CBlock;
    }
    // Выгружаем список CLstBlock в кучу
    private static void LstBlockToHeap()
    {
        // Frees every block in CLstBlock back to the pool and parks it off-screen. Trail blocks
        // are included, because they are also in CLstBlock.
        foreach (var item in CLstBlock.Children)
        {
            item.Title = "0";
            ((GameObject)(item.Key)).transform.position = new Vector3(100, 10, zBlock);
        }
        CLstBlock.Children.Clear();
    }
    #endregion

    #region startpos
    // Начальная позиция black
    private static Vector3 GetBlackStartpos()
    {
        // Random.Range with int arguments excludes the upper bound, so r is 1 to 4 and each corner
        // is equally likely.
        int r = Random.Range(1, 5);
        if (r == 1)
        {
            return black_startpos1;
        }
        else if (r == 2)
        {
            return black_startpos2;
        }
        else if (r == 3)
        {
            return black_startpos3;
        }
        else
        {
            return black_startpos4;
        }
    }
    // Начальная позиция purple
    private static Vector3 GetPurpleStartpos()
    {
        // Random.Range returns 1 or 2 here, giving each side start an even chance.
        if (Random.Range(1, 3) == 1)
        {
            return purple_startpos1;
        }
        return purple_startpos2;
    }
    // Установка flag_red в координатах black
    private static void SetBlack_red()
    {
        var posBlack = blackGO.transform.position;
        // The marker is placed 0.1 nearer the camera than the player, so it sits in front of it.
        black_redGO.transform.position = new Vector3(posBlack.x, posBlack.y, posBlack.z - 0.1F);
    }
    #endregion

    #region other
    // Закрытие
    private static void Escape()
    {
        Application.Quit();
    }
    // Закрытие
    private static void Quit()
    {
        Application.Quit();
    }
    // Назад
    private static void Backspace()
    {
        Application.OpenURL("https://games-portal.example/GP/GamePortal/index.html");
    }
    // Вопрос
    private static void Question()
    {
        Application.OpenURL("https://games-portal.example/Pg/Index/PgF-PgFGP_XonixAbout-GP");
    }
    // Обновить
    private static void Refr()
    {
        // Restarts a round in place. It hides the overlays, resets the pad and flags, and parks
        // the balls with Title "0" so the next Update relaunches them. It then moves the player to
        // a random corner, returns all blocks to the pool, rebuilds the walls, clears the trail
        // and the loss marker, and resets red_speed.
        SpriteFactory.OFFrepStart();
        SpriteFactory.OFFrepUpdate();
        SpriteFactory.OFFrepStop();
        SpriteFactory.OFFwin();
        // OFFPiko then ONPiko shows the pad with all arrows unpressed, whether or not it was
        // visible.
        OFFPiko();
        ONPiko();
        fUp = false;
        fDown = false;
        fRight = false;
        fLeft = false;
        ((GameObject)(Cred0.Key)).transform.position = new Vector3(100F, 10F, zRed);
        // Clearing Value and Attribute together with Title "0" makes MoveReds pick a fresh random
        // velocity; text null removes any "alone" mark.
        Cred0.Value = null;
        Cred0.Attribute = null;
        Cred0.Title = "0";
        Cred0.text = null;
        ((GameObject)(Cred1.Key)).transform.position = new Vector3(100F, 10F, zRed);
        Cred1.Value = null;
        Cred1.Attribute = null;
        Cred1.Title = "0";
        Cred1.text = null;
        ((GameObject)(Cred2.Key)).transform.position = new Vector3(100F, 10F, zRed);
        Cred2.Value = null;
        Cred2.Attribute = null;
        Cred2.Title = "0";
        Cred2.text = null;
        ((GameObject)(Cred3.Key)).transform.position = new Vector3(100F, 10F, zRed);
        Cred3.Value = null;
        Cred3.Attribute = null;
        Cred3.Title = "0";
        Cred3.text = null;
        ((GameObject)(Cred4.Key)).transform.position = new Vector3(100F, 10F, zRed);
        Cred4.Value = null;
        Cred4.Attribute = null;
        Cred4.Title = "0";
        Cred4.text = null;

        ((GameObject)(Cpurple0.Key)).transform.position = new Vector3(100F, 10F, zPurple);
        Cpurple0.Value = null;
        Cpurple0.Attribute = null;
        Cpurple0.Title = "0";
        ((GameObject)(Cpurple1.Key)).transform.position = new Vector3(100F, 10F, zPurple);
        Cpurple1.Value = null;
        Cpurple1.Attribute = null;
        Cpurple1.Title = "0";
        ((GameObject)(Cpurple2.Key)).transform.position = new Vector3(100F, 10F, zPurple);
        Cpurple2.Value = null;
        Cpurple2.Attribute = null;
        Cpurple2.Title = "0";

        blackGO.transform.position = GetBlackStartpos();
        // Blocks go back to the pool before CreateLstBlock runs, so the walls reuse those sprites
        // instead of creating new ones.
        LstBlockToHeap();
        CreateLstBlock();
        CLstBlockTemp.Children.Clear();
        black_redGO.transform.position = new Vector3(100F, 10F, zBlack - 0.1F);
        red_speed = 1F;
        stop = false;
    }
    // Остановить игру
    private static void Stop()
    {
        stop = true;
        SpriteFactory.ONrepStop();
    }
    // Победа
    private static void Win()
    {
        stop = true;
        SpriteFactory.ONwin();
    }
    // Инициализация камеры
    private static void InitCamera()
    {
        GameObject goCamera = GameObject.Find("Main Camera");
        if (goCamera == null)
        {
            // Caught by Start, which then reports through SpriteFactory.ONrepStart.
            throw new Exception("Camera is absent");
        }
        goCamera.isStatic = true;
        goCamera.transform.position = beginCamera;
        Camera camera = goCamera.GetComponent<Camera>();
        // The orthographic view is what lets Update treat ray points as plain world x and y.
        camera.orthographic = true;
        camera.clearFlags = CameraClearFlags.SolidColor;
        camera.backgroundColor = SpriteFactory.Color_bg;
    }
    #endregion

    #region var
    /// <summary>
    /// The camera sits at z -10 looking along +z; all sprites placed here lie between z -2 and 2.
    /// </summary>
    private static Vector3 beginCamera = new Vector3(0, 0, -10); // Начальная позиция камеры
    // true если срабатывает блок одного движения
    private static bool
    fLeft = false,
    fRight = false,
    fUp = false,
    fDown = false;
    /// <summary>
    /// Attribute holds the time of the player's last step, which MoveBlack compares against
    /// Black_speed_ms.
    /// </summary>
    private static TreeNode CClickArrow = new TreeNode { Attribute = DateTime.Now };
    /// <summary>
    /// Non-null while a button press effect is running: Key is the button, Value the seconds left,
    /// and Attribute its original scale.
    /// </summary>
    private static TreeNode CClick = null;
    private static bool fErrorUpdate = false; // Была ошибка update
    /// <summary>
    /// While true, MoveBlack, MoveReds, MovePurples and CheckAloneRed return at once; Refr clears
    /// it.
    /// </summary>
    private static bool stop = false; // Флаг остановки игры
    /// <summary>
    /// Scale used for every block sprite, and for the player and its marker.
    /// </summary>
    private static Vector3 s = new Vector3(3.2f, 3.2f, 0f); // Размер блока
    /// <summary>
    /// Centres of all 740 grid cells in row-major order, filled once by CreateLstPosPanel.
    /// </summary>
    private static List<Vector2> LstPosPanel = new List<Vector2>(); // Список позиций панели для привязки шарика
    // --- Шарик_0 --- 
    private static float zBlack = 0f;
    /// <summary>
    /// The four start positions are the corner cells of the grid, all inside the wall bands.
    /// </summary>
    private static Vector3 black_startpos1 = new Vector3(xPanel, yPanel, zBlack), // Начальная позиция шарика_0
    black_startpos2 = new Vector3(maxXPanel, yPanel, zBlack),
    black_startpos3 = new Vector3(xPanel, -4.8f, zBlack),
    black_startpos4 = new Vector3(maxXPanel, -4.8f, zBlack);
    private static GameObject blackGO = null; // Go шарика_1
    private static GameObject black_redGO = null; // Go шарика_2
    /// <summary>
    /// Milliseconds between player steps while a direction is held.
    /// </summary>
    private static int Black_speed_ms = 160;
    // --- Шарик_1 --- 
    private static float zRed = -1f;
    /// <summary>
    /// All reds start from the grid centre.
    /// </summary>
    private static Vector3 red_startpos = new Vector3(0, 0, zRed);
    /// <summary>
    /// Multiplies every red's velocity; CheckAloneRed raises it as reds get sealed off, and Refr
    /// sets it back to 1.
    /// </summary>
    private static float red_speed = 1f; // Скорость шарика
    private static TreeNode Cred0 = new TreeNode(), Cred1 = new TreeNode(), Cred2 = new TreeNode(), Cred3 = new TreeNode(), Cred4 = new TreeNode();
    // --- Шарик_2 --- 
    private static float zPurple = -1f;
    /// <summary>
    /// Mirror-image starts at x = ±2.25, y 0, inside the left or right wall band, so a purple
    /// begins over blocks.
    /// </summary>
    private static Vector3 purple_startpos1 = new Vector3(xStart, 0f, zPurple), purple_startpos2 = new Vector3(-xStart, 0f, zPurple); // Начальная позиция шарика_3
    private static float purple_speed = 0.6f; // Скорость шарика
    private static TreeNode Cpurple0 = new TreeNode(), Cpurple1 = new TreeNode(), Cpurple2 = new TreeNode();
    // --- Блоки --- 
    private static float zBlock = 1f;
    /// <summary>
    /// Pool of every block sprite made so far; Title "1" marks a block in use and "0" a free one.
    /// </summary>
    private static TreeNode CHeapBlock = new TreeNode(); // Кадры
    /// <summary>
    /// Every block now on the board, walls plus all trail blocks: the set the reds bounce off and
    /// the map marks as "block".
    /// </summary>
    private static TreeNode CLstBlock = new TreeNode(); // Пройденные кадры
    /// <summary>
    /// Blocks laid since the player last touched a fixed block. The player crossing one, or a red
    /// touching one, ends the round.
    /// </summary>
    private static TreeNode CLstBlockTemp = new TreeNode(); // Не сохраненные проветренные кадры
    /// <summary>
    /// Time of the last isolation check, read and renewed by CheckAloneRed.
    /// </summary>
    private static DateTime dtCheckAlone = DateTime.Now;
    // --- Пиктограмма управления --- 
    private static float xPiko = 0f
    ,
    yPiko = -2.75f;
    /// <summary>
    /// Off-screen spot where hidden pad strokes are parked.
    /// </summary>
    private static Vector3 posHeapPiko = new Vector3(100, 100, zPiko);
    private static bool fONPiko = false; // false - piko OFF, true - piko ON
    // стрелочки
    // ON
    private static GameObject
    pikoUp1onGO = null,
    pikoUp2onGO = null;
    // OFF
    private static GameObject
    pikoUp1offGO = null,
    pikoUp2offGO = null;
    // ON
    private static GameObject
    pikoDown1onGO = null,
    pikoDown2onGO = null;
    // OFF
    private static GameObject
    pikoDown1offGO = null,
    pikoDown2offGO = null;
    // ON
    private static GameObject
    pikoRight1onGO = null,
    pikoRight2onGO = null;
    // OFF
    private static GameObject
    pikoRight1offGO = null,
    pikoRight2offGO = null;
    // ON
    private static GameObject
    pikoLeft1onGO = null,
    pikoLeft2onGO = null;
    // OFF
    private static GameObject
    pikoLeft1offGO = null,
    pikoLeft2offGO = null;
    #endregion
}
