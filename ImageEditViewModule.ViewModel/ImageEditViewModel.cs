/*
 * Loads an image file into a Bgra32 byte buffer and rebuilds the displayed WriteableBitmap from it
 * by applying sharpen, brightness/contrast and invert in turn. Mouse, wheel and key events from an
 * ImageCropView are routed to the handler of the selected overlay: zoom, panning,
 * brightness/contrast, crop or fine rotation. Rotation and flip stay display transforms (Angle,
 * ScaleX, ScaleY) until an edit is baked. A crop or fine rotation writes a new numbered temp file,
 * records it in the undo history and reloads it as the new base buffer, and the transforms are
 * then reset. On close, ViewCloseEvent picks a save dialog flow from the configured program mode,
 * writes the display bitmap with rotation and flip to the edit path or the last-save copy, and
 * Dispose then deletes the temp files.
 */
using DataModule;
using ImageEditViewModule.Config;
using ImageEditViewModule.View;
using LanguageModule;
using LogModule;
using ResourceModule;
using ResourceModule.MessageBox;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using UtilityModule;
using WebDataModule;
using Brush = System.Windows.Media.Brush;
using Brushes = System.Windows.Media.Brushes;
using Point = System.Windows.Point;

namespace ImageEditViewModule.ViewModel
{
    /// <summary>
    /// ImageEditView ViewModel Class
    /// </summary>
    public class ImageEditViewModel : BaseViewModel
    {
        #region Field
        /// <summary>
        /// Pixels of the currently loaded file, Bgra32 with ImageStride bytes per row. Every
        /// ApplyImageProcessing pass starts from this buffer, and the bake and save paths build
        /// BitmapSources from it, so it never holds brightness, sharpen or invert results.
        /// </summary>
        private byte[] _originPixel;
        /// <summary>
        /// Working copy for one processing pass. It is allocated once per loaded file and
        /// overwritten from _originPixel at the start of each pass.
        /// </summary>
        private byte[] _processingData;
        /// <summary>
        /// Sharpened version of the unadjusted pixels. When a pass is told sharpen did not change,
        /// it is reused rather than recomputed.
        /// </summary>
        private byte[] _sharpenImageData;

        public int _minValue;
        public int _maxValue;

        private double _initWindowCenter;
        private double _initWindowWidth;

        // 밝기와 대비 내부적으로 입력 될 수 있는 최대, 최소 범위 제한
        private int _maxWindowWidth;
        /// <summary>
        /// Together with _maxWindowWidth these bounds are set by SetDefaultInfo8: width is clamped
        /// to -100..255 and center to -255..255 by the range checks applied during a drag.
        /// </summary>
        private int _minWindowWidth;
        private int _maxWindowCenter;
        private int _minWindowCenter;

        // 밝기와 대비의 실제 값, 쉬프트나 컨트롤 키 조정시 이 값이 업데이트 됨
        private double _windowCenter; // 밝기 ( 초기 입력 정수 ) 세부 조정에서 음수가 될 수 있기 때문에 int가 아닌 double형으로 변경
        /// <summary>
        /// These temp values are what ApplyImageProcessing actually renders. During a drag they
        /// equal the committed value plus the drag offset, and on release EndBrightnessContrast
        /// copies them into WindowWidth and WindowCenter.
        /// </summary>
        private double _tempWindowWidth; // 대비 + 드래그 값 임시 대비
        private double _tempWindowCenter; // 밝기 + 드래그 값 임시 밝기
        private double _windowWidth; // 대비 ( 초기 입력 정수 )

        /// <summary>
        /// Created lazily by ApplyImageProcessing at the original pixel size. DisposeItem sets it
        /// to null, so the next pass allocates a bitmap matching a newly loaded file.
        /// </summary>
        private WriteableBitmap _currentImageSource; // 변경된 이미지 소스

        // 샤픈
        private int _sharpenLevel; // 기본값은 샤픈 off (0) 상태
        /// <summary>
        /// SharpenImage turns the checkbox and the selected type into _sharpenLevel: the enum's
        /// integer value when checked, and 0 when unchecked.
        /// </summary>
        private bool _sharpenChecked;
        private List<SharpenType> _sharpenTypeList;
        private SharpenType _selectedSharpenType;

        // Crop
        private bool _isCropChecked;
        private List<CropRatioType> _cropTypeList;
        private CropRatioType _selectedCropType;
        private DataFmtType _imageFormat; // cap, cap1 인지 확인

        // 각도
        private double _angle;

        // 이미지 크기
        private double _imageWidth;
        private double _imageHeight;

        // 이미지 잔상 보정을 위한 좌표 값
        private double _imageCenterLeft;
        /// <summary>
        /// Centering offset that places the fitted image inside the canvas. ImgLeft and ImgTop are
        /// the user's pan offset on top of it, and drawing uses their sum.
        /// </summary>
        private double _imageCenterTop;
        private double _imgLeft;
        private double _imgTop;

        // 확대 비율
        private double _imageScale;
        private double _canvasScale;
        /// <summary>
        /// Flip factors, each either 1 or -1. They are multiplied with _imageScale for display and
        /// passed as the flip scale when saving.
        /// </summary>
        private double _scaleX;
        private double _scaleY;

        // 이미지 뒤집기
        private bool _isHorizontalFilp;
        private bool _isVerticalFilp;
        private ScaleTransform _imageScaleTransform;

        // 밝기와 대비 반전 보정
        private bool _isInverted;

        // 원본 이미지
        private int _originImageWidth;
        private int _originImageHeight;
        private PixelFormat _imagePixelFormat;

        // 이미지 크롭 뷰
        private ImageCropView _cropView;

        private bool _isVisible;

        // 수정 여부
        private bool _tempModified;
        /// <summary>
        /// Copy of _isModified taken when crop mode starts, so that leaving crop mode without
        /// drawing an area restores the earlier modified state.
        /// </summary>
        private bool _isModified;
        /// <summary>
        /// Set by every SaveImage call and never cleared in this class, so it reports whether any
        /// save happened during the session.
        /// </summary>
        private bool _isImageChanged;

        // 화면 드래그
        private Point _panningLeftTopPosition;

        /// <summary>
        /// Shared by the zoom, brightness/contrast, panning, rotation and crop handlers. Each
        /// overwrites it on its own LeftPress, so only one overlay's drag is ever in progress.
        /// </summary>
        private Point _dragStartPoint;

        // 회전 관련
        private Point _centerPoint;

        /// <summary>
        /// Captured at rotation press. A drag's angle is _startAngle plus the signed angle between
        /// this vector and the current pointer vector.
        /// </summary>
        private Vector _startDragVector;
        private double _startAngle;

        // 화면에서 마우스 클릭으로 변경되는 옵션
        private OverlayType _selectedOverlay;

        // 화면에서 버튼으로 변경되는 옵션
        private RotationType _selectedRotation;

        // Line (상단 flip, rotate 라인 표시여부)
        private bool _gridLineVisible;

        // Fine Rotation
        private bool _isFineRotationChecked;

        // 각도 선 표시 여부
        private bool _angleLineVisible;

        // CropImage View의 Visible
        private bool _CropVisible;

        // 프로그램 모드 ( NormalMode, SDi, Sdfi )
        private ProgramMode? _currentMode;

        // CropEditor
        private CropEditor _editor;

        // 경로 및 이미지 파일 이름
        private string _originImgPath; // 원래 이미지 경로
        /// <summary>
        /// Target of the final save. _lastSavedImagePath is the same path with a "LastSave" suffix
        /// and receives the save button's copies.
        /// </summary>
        private string _editImagePath; // 편집된 이미지 경로 ( 지정한 )
        private string _lastSavedImagePath; // 마지막 저장 이미지
        /// <summary>
        /// File currently loaded as the base image. It moves to each baked temp file, to the file
        /// of an undo or redo state, or back to _originImgPath on reset.
        /// </summary>
        private string _currentEditImagePath; // 편집 임시 이미지
        /// <summary>
        /// Numbering counter for temp files made by CreateTempEditFile. Initialize resets it to 0.
        /// </summary>
        private uint _currentEditCount;

        // 밝기와 대비 드래그할때 변경 되는 값
        private double _bFactor;
        /// <summary>
        /// Drag sensitivities passed to GetBirghtnessContrastLevel. When the overlay is selected
        /// they are set to 15 and 30 divided by ImageScale, so at a zoom of 2 they become 7.5 and
        /// 15.
        /// </summary>
        private double _cFactor;

        // Undo & Redo
        private UndoRedoHistory<UndoRedo> _undoRedoHistory;

        // Image Edit 시작시 만들어진 임시파일 리스트
        private List<string> _tempEditFileList;

        // 윈도우 View
        private Window _windowView;

        /// <summary>
        /// When true, SaveImageForOne2_2 takes the SaveImageForSDFi path instead of showing the
        /// three-way save dialog.
        /// </summary>
        private bool _isSDFiCall;
        #endregion Field

        #region Properties
        /// <summary>
        /// Bound commands. They are created by the constructor through SetCommand and set to null
        /// by Dispose.
        /// </summary>
        public ICommand AngleUpCommand { get; set; }
        public ICommand AngleDownCommand { get; set; }
        public ICommand UndoCommand { get; set; }
        public ICommand RedoCommand { get; set; }
        public ICommand ResetImageCommand { get; set; }
        public ICommand SaveClickCommand { get; set; }

        /// <summary>
        /// 백그라운드 색상
        /// </summary>
        private Brush _backBrush;

        #region Brightness And Contrast

        /// <summary>
        /// 밝기 (내부적으로는 Window Level Value 사용)
        /// </summary>
        public double WindowCenter
        {
            get => _windowCenter;
            // The setter only stores the value and marks the image modified. It does not reprocess
            // pixels, because a drag has already rendered the temp value that
            // EndBrightnessContrast commits here.
            set
            {
                _windowCenter = value;
                OnPropertyChanged(nameof(WindowCenter));
                ImageChanged();
            }
        }

        /// <summary>
        /// Read-only view of the brightness value currently rendered, including any drag offset not
        /// yet committed.
        /// </summary>
        public double TempWindowCenter
        {
            get { return _tempWindowCenter; }
        }

        /// <summary>
        /// 대비 (내부적으로 Window Level Width 사용)
        /// </summary>
        public double WindowWidth
        {
            get => _windowWidth;
            set
            {
                _windowWidth = value;
                OnPropertyChanged(nameof(WindowWidth));
                ImageChanged();
            }
        }

        /// <summary>
        /// 변경된 이미지 소스
        /// </summary>
        public WriteableBitmap CurrentImageSource
        {
            get => _currentImageSource;
            set
            {
                _currentImageSource = value;
                OnPropertyChanged(nameof(CurrentImageSource));
            }
        }

        /// <summary>
        /// 샤픈 레벨
        /// </summary>
        public int SharpenLevel
        {
            get => _sharpenLevel;

            // The guard skips equal values. ApplyImageProcessing runs with its default
            // sharpenChanged=true, so the sharpened buffer is recomputed for the new level before
            // the redraw.
            set
            {
                if (_sharpenLevel != value)
                {
                    _sharpenLevel = value;
                    OnPropertyChanged(nameof(SharpenLevel));

                    ApplyImageProcessing();
                    UpdateUI();
                    ImageChanged();
                }
            }
        }

        /// <summary>
        /// 샤픈 체크
        /// </summary>
        public bool SharpenChecked
        {
            get => _sharpenChecked;
            // SharpenImage recomputes the level and assigns it through SharpenLevel. Unchecking
            // therefore sets the level to 0 and reprocesses the image.
            set
            {
                if (_sharpenChecked != value)
                {
                    _sharpenChecked = value;
                    OnPropertyChanged(nameof(SharpenChecked));

                    SharpenImage();
                }
            }
        }

        /// <summary>
        /// 선예도 타입 리스트
        /// </summary>
        public List<SharpenType> SharpenTypeList
        {
            get => _sharpenTypeList;
            set
            {
                _sharpenTypeList = value;
                OnPropertyChanged(nameof(SharpenTypeList));
            }
        }

        /// <summary>
        /// 기본 설정된 선예도
        /// </summary>
        public SharpenType SelectedSharpenType
        {
            get => _selectedSharpenType;
            // Choosing a type turns sharpen on by writing the backing field directly, which skips
            // the SharpenChecked setter's own SharpenImage call, so SharpenImage runs only once
            // below.
            set
            {
                _selectedSharpenType = value;
                OnPropertyChanged(nameof(SelectedSharpenType));

                if (!_sharpenChecked)
                {
                    _sharpenChecked = true;
                    OnPropertyChanged(nameof(SharpenChecked));
                }

                SharpenImage();
            }
        }

        #endregion Brightness And Contrast

        #region CropImage

        /// <summary>
        /// 크롭 활성
        /// </summary>
        public bool IsCropChecked
        {
            get => _isCropChecked;
            // CropEditorChanged turns this flag into a SelectedOverlay change. Unchecking
            // therefore leaves crop mode, and that saves any crop area drawn.
            set
            {
                _isCropChecked = value;
                OnPropertyChanged(nameof(IsCropChecked));
                CropEditorChanged();
            }
        }

        /// <summary>
        /// 크롭 편집기의 크롭 비율 타입 리스트 
        /// </summary>
        public List<CropRatioType> CropTypeList
        {
            get => _cropTypeList;
            set
            {
                _cropTypeList = value;
                OnPropertyChanged(nameof(CropTypeList));
            }
        }

        /// <summary>
        /// 기본 설정된 크롭 비율
        /// </summary>
        public CropRatioType SelectedCropType
        {
            get { return _selectedCropType; }
            // Setting IsCropChecked first can enter crop mode and build the editor with the old
            // type before the new one is stored. ChangeCropType then pushes the new type to the
            // editor and refreshes it.
            set
            {
                if (!IsCropChecked)
                {
                    IsCropChecked = true;
                }

                _selectedCropType = value;
                OnPropertyChanged(nameof(SelectedCropType));
                ChangeCropType();
            }
        }

        public DataFmtType ImageFormat
        {
            get { return _imageFormat; }
            set
            {
                _imageFormat = value;
                OnPropertyChanged(nameof(ImageFormat));
            }
        }

        #endregion CropImage

        #region Rotation Image

        /// <summary>
        /// 각도
        /// </summary>
        public double Angle
        {
            get => _angle;
            // The guard compares the raw value, but the value stored is rounded to one decimal;
            // for example 12.345 becomes 12.3. AngleChanged only asks the view to redraw.
            set
            {
                if (_angle != value)
                {
                    _angle = Math.Round(value, 1);
                    OnPropertyChanged(nameof(Angle));
                    AngleChanged();
                }
            }
        }

        /// <summary>
        /// 90도 회전 또는 270도 회전시 세로로 이미지 변경
        /// </summary>
        public bool IsRotatedRightAngle => _angle == 90 || _angle == 270;

        /// <summary>
        /// 이미지 너비 ( 캔버스 크기에 맞춘 이미지 너비 )
        /// </summary>
        public double ImageWidth
        {
            get => _imageWidth;
            set
            {
                _imageWidth = value;
                OnPropertyChanged(nameof(ImageWidth));
            }
        }

        /// <summary>
        /// 이미지 높이 ( 캔버스 크기에 맞운 이미지 높이 )
        /// </summary>
        public double ImageHeight
        {
            get => _imageHeight;
            set
            {
                _imageHeight = value;
                OnPropertyChanged(nameof(ImageHeight));
            }
        }

        /// <summary>
        /// 이미지 x 잔상 좌표 ( 회전 했을때 생기는 잔상 보정을 위한 X 좌표 )
        /// </summary>
        public double ImageCenterLeft
        {
            get => _imageCenterLeft;
            set
            {
                _imageCenterLeft = value;
                OnPropertyChanged(nameof(ImageCenterLeft));
            }
        }

        /// <summary>
        /// 이미지 y 잔상 좌표 ( 회전 했을때 생기는 잔상 보정을 위한 Y 좌표 )
        /// </summary>
        public double ImageCenterTop
        {
            get => _imageCenterTop;
            set
            {
                _imageCenterTop = value;
                OnPropertyChanged(nameof(ImageCenterTop));
            }
        }

        /// <summary>
        /// 이미지 x 좌표
        /// </summary>
        public double ImgLeft
        {
            get => _imgLeft;
            set
            {
                _imgLeft = value;
                OnPropertyChanged(nameof(ImgLeft));
                UpdateUI();
            }
        }

        /// <summary>
        /// 이미지 y 좌표
        /// </summary>
        public double ImgTop
        {
            get => _imgTop;
            set
            {
                _imgTop = value;
                OnPropertyChanged(nameof(ImgTop));
            }
        }

        /// <summary>
        ///  화면 확대 배율 X, Y
        /// </summary>
        public double ImageScale
        {
            // The display scales combine zoom and flip, so they are re-announced whenever the zoom
            // changes.
            get { return _imageScale; }
            set
            {
                _imageScale = value;
                OnPropertyChanged(nameof(ImageScale));

                OnPropertyChanged(nameof(DisplayImageScaleX));
                OnPropertyChanged(nameof(DisplayImageScaleY));
            }
        }

        /// <summary>
        /// 캔버스 대비 비율
        /// </summary>
        public double CanvasScale
        {
            get { return _canvasScale; }
            set
            {
                _canvasScale = value;
                OnPropertyChanged(nameof(CanvasScale));
            }
        }

        /// <summary>
        /// 이미지 중심 X
        /// </summary>
        public double ImageCenterX => OriginImageWidth / 2;

        /// <summary>
        /// 이미지 중심 Y
        /// </summary>
        public double ImageCenterY => OriginImageHeight / 2;

        /// <summary>
        /// Image Scale X ( 뒤집기, 확대 포함 )
        /// </summary>
        public double DisplayImageScaleX => _imageScale * _scaleX;

        /// <summary>
        /// Image Scale Y ( 뒤집기, 확대 포함 )
        /// </summary>
        public double DisplayImageScaleY => _imageScale * _scaleY;

        /// <summary>
        /// Flip factor for the horizontal axis. FlipImage multiplies it by -1, and
        /// DisplayImageScaleX re-announces the result combined with the zoom.
        /// </summary>
        public double ScaleX
        {
            get => _scaleX;
            set
            {
                _scaleX = value;
                OnPropertyChanged(nameof(ScaleX));
                OnPropertyChanged(nameof(DisplayImageScaleX));
            }
        }

        public double ScaleY
        {
            get => _scaleY;
            set
            {
                _scaleY = value;
                OnPropertyChanged(nameof(ScaleY));
                OnPropertyChanged(nameof(DisplayImageScaleY));
            }
        }

        /// <summary>
        /// Neither flip flag raises a change notification. IsFlipped and IsBothFlipped are computed
        /// from them on demand.
        /// </summary>
        public bool IsHorizontalFilp
        {
            get => _isHorizontalFilp;
            set
            {
                if (_isHorizontalFilp != value)
                {
                    _isHorizontalFilp = value;
                }
            }
        }

        public bool IsVerticalFilp
        {
            get => _isVerticalFilp;
            set
            {
                if (_isVerticalFilp != value)
                {
                    _isVerticalFilp = value;
                }
            }
        }

        /// <summary>
        /// 상하좌우 뒤집기 했는지 확인 ( 하나만 체크 하면 뒤집기 )
        /// </summary>
        public bool IsFlipped => _isHorizontalFilp ^ _isVerticalFilp;

        /// <summary>
        /// 상하좌우 둘다 체크 했을때 회전하는 값
        /// </summary>
        public bool IsBothFlipped => _isHorizontalFilp && _isVerticalFilp;

        /// <summary>
        /// Image Scale Transform
        /// </summary>
        public ScaleTransform ImageScaleTransform
        {
            get => _imageScaleTransform;
            set { _imageScaleTransform = value; }
        }

        #endregion Rotation Image

        #region Invert Color

        /// <summary>
        /// Inverting passes sharpenChanged=false, so a cached sharpened buffer is reused and only
        /// the later steps of the pipeline run again.
        /// </summary>
        public bool IsInverted
        {
            get => _isInverted;
            set
            {
                if (_isInverted != value)
                {
                    _isInverted = value;
                    OnPropertyChanged(nameof(IsInverted));

                    ApplyImageProcessing(false);
                    UpdateUI();
                    ImageChanged();
                }
            }
        }

        #endregion

        #region Image Information

        /// <summary>
        /// 원본 이미지 너비
        /// </summary>
        public int OriginImageWidth
        {
            get { return _originImageWidth; }
            set
            {
                _originImageWidth = value;
                OnPropertyChanged(nameof(OriginImageWidth));
            }
        }

        /// <summary>
        /// 원본 이미지 높이
        /// </summary>
        public int OriginImageHeight
        {
            get { return _originImageHeight; }
            set
            {
                _originImageHeight = value;
                OnPropertyChanged(nameof(OriginImageHeight));
            }
        }

        /// <summary>
        /// LoadEditImage fills these from its optional parameters. Every call in this class passes
        /// only a path, so they hold the defaults: spacing 1, 96 dpi, 8 bits allocated and stored,
        /// one sample, unsigned. The DPI values feed every BitmapSource built from _originPixel.
        /// </summary>
        public double PixelspacingX { get; private set; }
        public double PixelspacingY { get; private set; }
        public double DpiX { get; private set; }
        public double DpiY { get; private set; }
        /// <summary>
        /// Bytes per row of _originPixel, set by GetImagePixelData or by its fallback decoder.
        /// </summary>
        public int ImageStride { get; private set; }

        public int BitsAllocated { get; private set; }
        public int BitsStored { get; private set; }
        public int HighBit { get; private set; }
        public int SamplesPerPixel { get; private set; }
        public bool IsSigned { get; private set; }

        #endregion

        /// <summary>
        /// 이미지가 확대가 된 정보가 있으면 true/ 아니면 false
        /// </summary>
        public bool IsVisible { get { return _isVisible; } set { _isVisible = value; OnPropertyChanged(nameof(IsVisible)); } }


        /// <summary>
        /// 이미지 수정 여부 ( 조작 또는 뒤집기, 회전, 샤픈등 )
        /// </summary>
        public bool IsModified
        {
            get => _isModified;
            set
            {
                _isModified = value;
                OnPropertyChanged(nameof(IsModified));
            }
        }

        /// <summary>
        /// Read-only view of _isImageChanged, which SaveImage sets.
        /// </summary>
        public bool IsImageChanged => _isImageChanged;

        public OverlayType SelectedOverlay
        {
            get { return _selectedOverlay; }
            set
            {
                // OverlaySelected runs before the new value is stored, so the leaving logic
                // (saving a crop, baking a fine rotation) still sees the old overlay. Assigning
                // the current value again also runs both the unselect and the select steps.
                OverlaySelected(_selectedOverlay, value);
                _selectedOverlay = value;
                OnPropertyChanged(nameof(SelectedOverlay));
            }
        }

        /// <summary>
        /// 현재 선택된 이미지 회전 버튼 변경사항
        /// </summary>
        public RotationType SelectedRotation
        {
            get { return _selectedRotation; }
            set
            {
                _selectedRotation = value;
                OnPropertyChanged(nameof(SelectedRotation));
                // The rotation runs on every assignment, including a repeat of the same button
                // value.
                RotationImage(_selectedRotation);
            }
        }


        public bool GridLineVisible
        {
            get => _gridLineVisible;
            set
            {
                if (_gridLineVisible != value)
                {
                    _gridLineVisible = value;
                    OnPropertyChanged(nameof(GridLineVisible));
                }
            }
        }

        public bool IsFineRotationChecked
        {
            get => _isFineRotationChecked;
            set
            {
                _isFineRotationChecked = value;
                OnPropertyChanged(nameof(IsFineRotationChecked));
            }
        }

        public bool AngleLineVisible
        {
            get => _angleLineVisible;
            set
            {
                _angleLineVisible = value;
                OnPropertyChanged(nameof(AngleLineVisible));
            }
        }

        public bool CropVisible
        {
            get => _CropVisible;
            set
            {
                _CropVisible = value;
                OnPropertyChanged(nameof(CropVisible));
            }
        }

        /// <summary>
        /// 현재 프로그램 모드
        /// </summary>
        public ProgramMode? CurrentMode
        {
            get { return _currentMode; }
            set
            {
                _currentMode = value;
                OnPropertyChanged(nameof(CurrentMode));
                OnPropertyChanged(nameof(IsNormalMode));
            }
        }

        /// <summary>
        /// True for every mode other than SDFi, including when no mode has been set.
        /// </summary>
        public bool IsNormalMode
        {
            get => _currentMode != ProgramMode.SDFi;
        }

        public bool IsSDFiCall { get => _isSDFiCall; set => _isSDFiCall = value; }

        /// <summary>
        /// 이미지 로딩을 시도했는지 여부
        /// </summary>
        public bool ImageLoaded => _imageLoaded;
        #endregion Properties

        /// <summary>
        /// Fills the option lists and commands only. No image exists until LoadView or the
        /// four-argument constructor runs.
        /// </summary>
        public ImageEditViewModel()
        {
            SharpenTypeList = CommonUtility.GetAllEnums<SharpenType>();
            CropTypeList = CommonUtility.GetAllEnums<CropRatioType>();
            SetCommand();
        }

        /// <summary>
        /// 이미지 전체 화면
        /// </summary>
        public ImageEditViewModel(string originPath, string editPath, ProgramMode currentMode, bool isSDFiCall) : this()
        {
            LoadView(originPath, editPath, currentMode, isSDFiCall);
        }

        #region Method

        /// <summary>
        /// 이미지/ 썸네일 경로세팅 및 값 초기화
        /// </summary>
        /// <param name="originPath"></param>
        /// <param name="editPath"></param>
        public void LoadView(string originPath, string editPath, ProgramMode currentMode, bool isSDFiCall)
        {
            // The call flag and mode are stored before Initialize loads the image, and the later
            // save and message paths read them.
            _isSDFiCall = isSDFiCall;
            CurrentMode = currentMode;
            Initialize(originPath, editPath);
        }

        /// <summary>
        /// True only while a fine-rotation drag began far enough from the center to give a usable
        /// start vector.
        /// </summary>
        private bool _isRotationDragging;

        /// <summary>
        /// Cleared at the start of each LoadEditImage attempt that finds the file, and set once a
        /// pixel buffer was obtained. A missing file leaves the previous value.
        /// </summary>
        private bool _imageLoaded;
        #endregion Method

        /// <summary>
        /// 윈도우 View 세팅
        /// </summary>
        /// <param name="window"></param>
        public void SetWindow(Window window)
        {
            _windowView = window;
        }

        /// <summary>
        /// 화면 종료 시 저장 확인 후 리소스 해제
        /// </summary>
        /// <returns>화면을 닫아도 되면 true</returns>
        public bool ViewCloseEvent()
        {
            // The save flow decides whether closing may go on. Resources are released only when
            // closing is allowed; otherwise the view model stays fully usable.
            SaveImageWithConfirmation(out bool closeWindow);

            if (closeWindow)
            {
                Dispose();
            }

            return closeWindow;
        }

        /// <summary>
        /// 경로 및 기본 값 초기화 후 편집 이미지 로드
        /// </summary>
        /// <param name="originPath"></param>
        /// <param name="editPath"></param>
        private void Initialize(string originPath, string editPath)
        {
            try
            {
                // The temp list is created only once, so files recorded before a repeated LoadView
                // are still deleted on Dispose.
                if (_tempEditFileList == null)
                {
                    _tempEditFileList = new List<string>();
                }

                GridLineVisible = true;

                _originImgPath = originPath;
                _editImagePath = editPath;
                // The "LastSave" copy sits beside the edit file. Save-button saves write to it,
                // and CopyImageResult moves it to or from the edit path at close.
                _lastSavedImagePath = CommonUtility.AddSuffixFromPath(editPath, "LastSave", false);
                _currentEditCount = 0;

                // These fields are written directly, without notifications, because the bindings
                // are refreshed when the image loads and fits.
                _selectedSharpenType = SharpenType.Low;
                _isVisible = true;
                _imageScale = 1;
                _scaleX = _scaleY = 1;
                _canvasScale = 1;
                _isModified = false;

                _minValue = -255;
                _maxValue = 255;

                _imageScaleTransform = new ScaleTransform(_imageScale, _imageScale, OriginImageWidth / 2, OriginImageHeight / 2);

                // Brush that dims the canvas outside the image during fine rotation. Frozen so the
                // render callback can use it.
                _backBrush = (SolidColorBrush)new BrushConverter().ConvertFromString("#99000000");
                _backBrush.Freeze();

                // With no arguments, the brightness and contrast values start at 0 and only the
                // clamp ranges are set.
                SetDefaultInfo8();
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
            finally
            {
                // Runs in finally so that the image load is attempted even when part of the setup
                // above throws.
                LoadEditImage(_editImagePath);
            }
        }

        private void SetCommand()
        {
            AngleUpCommand = new RelayCommand(AngleUp);
            AngleDownCommand = new RelayCommand(AngleDown);
            // The CanExecute predicates read the undo history flags, which the history created on
            // the first image load provides.
            UndoCommand = new RelayCommand(UndoImage, CanUndo);
            RedoCommand = new RelayCommand(RedoImage, CanRedo);
            ResetImageCommand = new RelayCommand(ResetImage);
            SaveClickCommand = new RelayCommand(SaveClickImage);
        }

        private void DisposeCommand()
        {
            AngleUpCommand = null;
            AngleDownCommand = null;
            UndoCommand = null;
            RedoCommand = null;
            ResetImageCommand = null;
            SaveClickCommand = null;
        }

        /// <summary>
        /// Detaches the four handlers that _viewControl_Loaded attached, then disposes the view and
        /// the crop editor.
        /// </summary>
        private void DisposeCropView()
        {
            if (_cropView != null)
            {
                _cropView.OnMouseWheelEvent -= _viewControl_OnMouseWheelEvent;
                _cropView.OnMouseEvent -= _viewControl_OnMouseDragEvent;
                _cropView.OnViewSizeChangedEvent -= _viewControl_OnViewSizeChangedEvent;
                _cropView.OnKeyDownEvent -= _viewControl_OnKeyDownEvent;
                _cropView.Dispose();
            }

            _editor?.Dispose();
        }

        /// <summary>
        /// Dispose order: the commands are dropped, then pixel buffers and bitmap, then the view
        /// and editor, and finally the temp files are deleted. The deletions need the paths still
        /// held in the fields.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    DisposeCommand();
                    DisposeItem();
                    DisposeCropView();

                    _imageScaleTransform = null;

                    if (_undoRedoHistory != null)
                    {
                        _undoRedoHistory.Clear();
                    }

                    _backBrush = null;

                    // 마지막 저장 이미지 및 편집 임시 파일 삭제
                    if (File.Exists(_lastSavedImagePath))
                    {
                        File.Delete(_lastSavedImagePath);
                    }

                    if (!_tempEditFileList.IsNullOrEmpty())
                    {
                        foreach (string tempFile in _tempEditFileList)
                        {
                            if (File.Exists(tempFile))
                            {
                                File.Delete(tempFile);
                            }
                        }
                    }

                    _tempEditFileList = null;
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// 편집 이미지 로드
        /// </summary>
        private void LoadEditImage(string filePath, double pixelspacingX = 1, double pixelspacingY = 1, int highBit = 0,
                                   int bitsAllocated = 8, int bitsStored = 8, int samplePerPixel = 1,
                                   double dpiX = 96, double dpiY = 96, bool isSigned = false)
        {
            // Every call in this class passes only the path, so the optional parameters always
            // take their defaults: an 8-bit, single-sample, unsigned image at 96 dpi with spacing
            // 1.
            Log.Debug("Load Edit Image : " + _editImagePath);

            if (!File.Exists(_editImagePath)) return;

            int width = 0;
            int height = 0;

            _imageLoaded = false;

            try
            {
                // Dropping the old buffers and bitmap makes ApplyImageProcessing allocate new ones
                // sized to this file.
                DisposeItem();

                if (_undoRedoHistory == null)
                {
                    // The history is created on the first load and kept through later reloads, so
                    // undo entries survive the reloads of baked edits.
                    _undoRedoHistory = new UndoRedoHistory<UndoRedo>(6);
                }

                GetImagePixelData(filePath);

                // GetImagePixelData leaves the buffer null only when both the WPF decoder and the
                // fallback failed.
                if (_originPixel == null) return;

                _imageLoaded = true;

                // Width and height come from a separate System.Drawing decode of the same file.
                // The using block releases that image right away.
                using (System.Drawing.Image image = System.Drawing.Image.FromFile(filePath))
                {
                    width = image.Width;
                    height = image.Height;
                }

                // The decoded pixels are straight Bgra32, so display and saving read them as such.
                _imagePixelFormat = PixelFormats.Bgra32;

                OriginImageWidth = width;
                OriginImageHeight = height;
                BitsAllocated = bitsAllocated;
                BitsStored = bitsStored;
                SamplesPerPixel = samplePerPixel;
                HighBit = highBit;
                PixelspacingX = pixelspacingX;
                PixelspacingY = pixelspacingY;
                DpiX = dpiX;
                DpiY = dpiY;
                IsSigned = isSigned;

                // Builds the display bitmap, recomputing sharpen for the current level and
                // applying the current brightness, contrast and invert settings to the new pixels.
                ApplyImageProcessing(true);
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        /// <summary>
        /// 이미지 파일에서 Bgra32 픽셀 데이터 읽기
        /// </summary>
        /// <param name="filePath"></param>
        private void GetImagePixelData(string filePath)
        {
            // Reset first, so any failure path ends with null and LoadEditImage stops.
            _originPixel = null;

            try
            {
                using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    // OnLoad caching decodes the whole frame before the stream is closed by the
                    // using block.
                    BitmapDecoder decoder = BitmapDecoder.Create(fs, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
                    // Any source format is converted to Bgra32, so every later step can treat the
                    // buffer as 4 bytes per pixel.
                    FormatConvertedBitmap convertedBitmap = new FormatConvertedBitmap(decoder.Frames[0], PixelFormats.Bgra32, null, 0);

                    // Row size rounded up to whole bytes. For a 1001-pixel-wide image:
                    // (1001*32+7)/8 = 32039/8 = 4004 bytes.
                    ImageStride = (convertedBitmap.PixelWidth * convertedBitmap.Format.BitsPerPixel + 7) / 8;
                    _originPixel = new byte[ImageStride * convertedBitmap.PixelHeight];
                    convertedBitmap.CopyPixels(_originPixel, ImageStride, 0);
                    convertedBitmap.Freeze();

                    // CleanUpMemory forces a full garbage collection and waits for finalizers.
                    CleanUpMemory();
                }
            }
            catch (Exception ex)
            {
                Log.Debug("Failed to load image with default decoder - " + ex.Message + ", FilePath : " + filePath);
                // Falls back to ImageUtility.GetSafePixelData, which supplies both the buffer and
                // the stride.
                CallGetSafePixelData(filePath);
            }
        }

        private void CallGetSafePixelData(string filePath)
        {
            ImageUtility.GetSafePixelData(filePath, out byte[] pixelData, out int stride);

            _originPixel = pixelData;
            ImageStride = stride;
        }

        /// <summary>
        /// 선택된 선예도로 샤픈 레벨 적용
        /// </summary>
        private void SharpenImage()
        {
            try
            {
                // The selected type's integer value is the level, and unchecked means 0. Assigning
                // through SharpenLevel does nothing when the level is unchanged.
                int level = (int)_selectedSharpenType;

                if (!_sharpenChecked)
                {
                    level = 0;
                }

                SharpenLevel = level;
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        private void AngleChanged()
        {
            UpdateUI();
        }

        private void AngleUp(object obj)
        {
            // When exactly one flip is active, the mirrored image turns the opposite way on
            // screen, so the step direction is swapped to keep the visible turn consistent.
            UpDownAngle(!IsFlipped);
        }

        private void AngleDown(object obj)
        {
            UpDownAngle(IsFlipped);
        }

        /// <summary>
        /// 1도 단위 각도 조정
        /// </summary>
        /// <param name="isUp"></param>
        private void UpDownAngle(bool isUp)
        {
            // Steps by 1 and wraps: 359.5+1 gives 360.5, which is at least 360 and so becomes 0
            // rather than 0.5; 0-1 gives -1, which becomes 359; 0.3-1 gives -0.7, which becomes
            // 359.3.
            double angle = _angle;

            if (isUp)
            {
                angle++;
            }
            else
            {
                angle--;
            }

            if (angle >= 360)
            {
                angle = 0;
            }
            else if (angle < 0)
            {
                angle = 360 + angle;
            }

            Angle = angle;
            ImageChanged();
        }

        #region Undo & Redo

        private void SaveCurrentState(bool isOrigin)
        {
            // Each history entry names a file. The first call falls back to _editImagePath, and
            // undo or redo reloads whichever file the entry holds.
            string editPath = _currentEditImagePath;

            if (string.IsNullOrEmpty(editPath))
            {
                editPath = _currentEditImagePath = _editImagePath;
            }

            UndoRedo state = new UndoRedo(UndoRedoType.Changed, editPath, isOrigin);
            _undoRedoHistory.AddState(state);
        }

        private bool CanUndo(object obj)
        {
            return _undoRedoHistory.IsCanUndo;
        }

        private void UndoImage(object obj)
        {
            // ChangeStatus reloads while keeping the zoom and pan, then FitOnImage() refits and
            // resets the position.
            UndoRedo state = _undoRedoHistory.Undo();
            ChangeStatus(state);
            FitOnImage();
        }

        private bool CanRedo(object obj)
        {
            return _undoRedoHistory.IsCanRedo;
        }

        private void RedoImage(object obj)
        {
            UndoRedo state = _undoRedoHistory.Redo();
            ChangeStatus(state);
            FitOnImage();
        }

        private void ChangeStatus(UndoRedo current)
        {
            try
            {
                DisposeItem();

                // Only the base file is swapped. The rotation, flip and adjustment settings are
                // left as they are and are applied to the reloaded pixels.
                _currentEditImagePath = current.EditImgPath;
                LoadEditImage(_currentEditImagePath);
                FitOnImage(false);
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
            finally
            {
                ImageChanged();
            }
        }

        #endregion Undo & Redo

        #region Reset

        private void ResetImage(object obj)
        {
            // After the reset, the history is cleared and the reset image becomes the only,
            // origin-marked entry, so undo cannot go back past a reset.
            ResetImage();
            _undoRedoHistory.Clear();
            SaveCurrentState(true);
            ImageChanged();
        }

        private void ResetImageInfo()
        {
            // Sharpen, invert and brightness/contrast are written through backing fields so that
            // no setter reprocesses the image once per field. ResetImage raises the sharpen and
            // invert notifications afterwards.
            ScaleX = 1;
            ScaleY = 1;
            _isVerticalFilp = false;
            _isHorizontalFilp = false;

            Angle = 0;

            _sharpenChecked = false;
            _isInverted = false;
            _sharpenLevel = 0;

            _tempWindowWidth = _windowWidth = 0;
            _tempWindowCenter = _windowCenter = 0;
        }

        /// <summary>
        /// 원본 이미지로 초기화
        /// </summary>
        private void ResetImage()
        {
            // The settings are cleared before the existence check, so a deleted origin file still
            // leaves the transforms and adjustments reset on the current image.
            ResetImageInfo();

            if (!File.Exists(_originImgPath))
            {
                ShowMessage(CustomMessageBoxButton.OK, MessageBoxImage.None, StringResource.Find("SDFi_OriginFileDeleted"));
                return;
            }

            // Already on the origin file: no reload is needed, only a reprocess with the zeroed
            // adjustments and a refit.
            if (_currentEditImagePath == _originImgPath)
            {
                FitOnImage();
                ApplyImageProcessing(true);

                OnPropertyChanged(nameof(IsInverted));
                OnPropertyChanged(nameof(SharpenLevel));
                OnPropertyChanged(nameof(SharpenChecked));
                return;
            }

            _currentEditImagePath = _originImgPath;
            LoadEditImage(_currentEditImagePath);
            FitOnImage();

            OnPropertyChanged(nameof(IsInverted));
            OnPropertyChanged(nameof(SharpenLevel));
            OnPropertyChanged(nameof(SharpenChecked));
        }

        /// <summary>
        /// 8비트 이미지 밝기/ 대비 기본 범위 및 초기 값 설정
        /// </summary>
        /// <param name="windowWidth"></param>
        /// <param name="windowCenter"></param>
        private void SetDefaultInfo8(double? windowWidth = null, double? windowCenter = null)
        {
            // Fixed clamp ranges for 8-bit images: width -100..255, center -255..255. The current
            // and temp values start at the given arguments, or at 0 when none are given.
            _maxWindowWidth = _maxWindowCenter = 255;
            _minWindowCenter = -255;
            _minWindowWidth = -100;

            if (!windowWidth.HasValue)
            {
                _initWindowWidth = _windowWidth = 0;
            }
            else
            {
                _initWindowWidth = _windowWidth = windowWidth.Value;
            }

            if (!windowCenter.HasValue)
            {
                _initWindowCenter = _windowCenter = 0;
            }
            else
            {
                _initWindowCenter = _windowCenter = windowCenter.Value;
            }

            _tempWindowWidth = _windowWidth;
            _tempWindowCenter = _windowCenter;
        }

        #endregion Reset

        #region EventMethod

        public void LoadControlEvent(UserControl control)
        {
            // The control must be an ImageCropView. The events are attached only on Loaded, once
            // the view exists and has a size.
            _cropView = control as ImageCropView;
            _cropView.Loaded += _viewControl_Loaded;
        }

        private void _viewControl_Loaded(object sender, RoutedEventArgs e)
        {
            _cropView.AddOnRenderEvent(OnRender);

            _cropView.OnMouseWheelEvent += _viewControl_OnMouseWheelEvent;
            _cropView.OnMouseEvent += _viewControl_OnMouseDragEvent;
            _cropView.OnViewSizeChangedEvent += _viewControl_OnViewSizeChangedEvent;
            _cropView.OnKeyDownEvent += _viewControl_OnKeyDownEvent;

            // Fitting needs the view's actual size, which is why it happens here. The starting
            // file is then recorded as the origin entry of the undo history.
            FitOnImage();
            SaveCurrentState(true);
        }

        private void _viewControl_OnKeyDownEvent()
        {
            // Only in fine-rotation mode does a key turn the image, by 90 degrees with wrapping;
            // for example 300 becomes 390, then 30.
            if (SelectedOverlay != OverlayType.FineRotation) return;

            double angle = _angle + 90;

            AngleWrapping(angle);
        }
        #endregion

        #region EventControl

        /// <summary>
        /// Save 부분
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        private string CreateTempEditFile(string filePath)
        {
            string tempFilePath = String.Empty;

            try
            {
                // 이미지 surface 가 변경한 후 마지막 이미지를 저장 할때 사용할 count
                _currentEditCount += 1;
                tempFilePath = CommonUtility.GetNextFileName(filePath, _currentEditCount);
                _tempEditFileList.Add(tempFilePath);
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }

            return tempFilePath;
        }

        private void _viewControl_OnViewSizeChangedEvent()
        {
            // Canvas 사이즈 변경시 이미지 사이즈 재조정
            FitOnImage();
            // After a resize, the crop editor is redrawn against the refitted image rectangle;
            // this does nothing outside crop mode.
            ChangeCropType();
        }

        private void _viewControl_OnMouseDragEvent(Point point, MouseDragType type, MouseDragType? subType)
        {
            // The first switch handles gestures that act the same under every overlay. Everything
            // else falls through to the handler of the selected overlay.
            switch (type)
            {
                case MouseDragType.DoubleClick:
                    SelectedOverlay = OverlayType.None;
                    return;
                case MouseDragType.RightClick:
                    // Right click leaves the current overlay except in fine rotation, which is
                    // left by a double click or another overlay.
                    UnSelectOverlay();
                    return;
                case MouseDragType.MiddleRelease:
                    PanningWithWheel(point, subType);
                    return;
                default:
                    break;
            }

            switch (SelectedOverlay)
            {
                case OverlayType.BrightnessContrast:
                    BrightnessContrast(point, type);
                    break;

                case OverlayType.Panning:
                    Panning(point, type);
                    break;

                case OverlayType.CropImage:
                    CropView(point, type);
                    break;

                case OverlayType.FineRotation:
                    FineRotation(point, type);
                    break;

                case OverlayType.Zoom:
                    ZoomImage(point, type);
                    break;
                default:
                    break;
            }
        }

        private void UnSelectOverlay()
        {
            if (SelectedOverlay == OverlayType.FineRotation) return;

            SelectedOverlay = OverlayType.None;
        }

        private void PanningWithWheel(Point point, MouseDragType? type)
        {
            // The middle-button gesture carries the actual drag phase in subType, which is passed
            // to Panning as the drag type. Crop and fine rotation block it, since both depend on a
            // fixed image position.
            if (!type.HasValue) return;
            if (SelectedOverlay == OverlayType.CropImage || SelectedOverlay == OverlayType.FineRotation) return;

            Panning(point, type.Value);
        }

        #region Zoom

        /// <summary>
        /// 이미지 화면 확대/ 축소 (HotKey or Drag)
        /// </summary>
        /// <param name="point"></param>
        /// <param name="type"></param>
        private void ZoomImage(Point point, MouseDragType type)
        {
            switch (type)
            {
                case MouseDragType.LeftPress:
                    _dragStartPoint = point;
                    break;

                case MouseDragType.LeftDrag:
                    double currentScale = ImageScale;
                    // The vertical drag is divided by the zoom, and steps under 4 units are
                    // ignored. At a zoom of 2, a 6-pixel move becomes 3 and is skipped; a 10-pixel
                    // move becomes 5 and zooms.
                    double yDistance = _dragStartPoint.Y - point.Y;
                    yDistance /= currentScale;

                    if (Math.Abs(yDistance) < 4) return;

                    double nextZoomScale = ImageUtility.GetScale(currentScale, yDistance, 1.1, 3);

                    ChangeScale(nextZoomScale);

                    // The start point moves to the current point after each applied step, so
                    // zooming grows step by step instead of relative to the press point.
                    _dragStartPoint = point;
                    break;
                case MouseDragType.LeftRelease:
                    break;
                default:
                    break;
            }
        }

        private void ChangeScale(double nextZoomScale)
        {
            double centerX;
            double centerY;

            double holdImageW = _imageWidth;
            double holdImageH = _imageHeight;

            try
            {
                // GetMouseMoveFromCenter gives the center offsets for the current position, and
                // the new position re-centers the image at the next scale plus that offset scaled.
                // With a canvas width of 800, an image width of 400, a next scale of 2 and centerX
                // 0: (800-800)/2+0 = 0.
                ImageUtility.GetMouseMoveFromCenter(ImageScale, _cropView.ActualWidth, _cropView.ActualHeight, holdImageW, holdImageH,
                                                               ImgLeft + ImageCenterLeft, ImgTop + ImageCenterTop,
                                                               out centerX, out centerY);

                // 이미지 확대 또는 축소(Zoom) 시에도 이미지 중앙 좌표를 기준으로 처리하고 있습니다.
                double changeImgLeft = (_cropView.ActualWidth - (holdImageW * nextZoomScale)) / 2 + centerX * nextZoomScale;
                double changeImgTop = (_cropView.ActualHeight - (holdImageH * nextZoomScale)) / 2 + centerY * nextZoomScale;

                ImgLeft = changeImgLeft;
                ImgTop = changeImgTop;

                // The centering offset is now folded into ImgLeft and ImgTop, so the separate
                // offsets are zeroed.
                ImageCenterLeft = 0;
                ImageCenterTop = 0;
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
            finally
            {
                // Applied in finally, so the zoom changes even if the position calculation throws.
                ImageScale = nextZoomScale;
            }
        }

        #endregion Zoom

        #region Brightness And Contrast

        /// <summary>
        /// 밝기와 대비 조정
        /// </summary>
        /// <param name="point"></param>
        /// <param name="type"></param>
        private void BrightnessContrast(Point point, MouseDragType type)
        {
            switch (type)
            {
                case MouseDragType.LeftPress:
                    _dragStartPoint = point;
                    break;

                case MouseDragType.LeftDrag:
                    ChangeBrightnessContrast(point);
                    break;

                case MouseDragType.LeftRelease:
                    EndBrightnessContrast();
                    break;
                default:
                    break;
            }
        }

        private void StartBrightnessContrast()
        {
            // The base sensitivities are divided by the current zoom, so the same mouse distance
            // changes the values less on a zoomed-in image.
            _bFactor = 15;
            _cFactor = 30;
            _bFactor /= ImageScale;
            _cFactor /= ImageScale;
        }

        private void ChangeBrightnessContrast(Point point)
        {
            double windowCenter;
            double windowWidth;

            // Windowing is applied only when the helper reports a change for this drag offset.
            if (ImageUtility.GetBirghtnessContrastLevel(_dragStartPoint, point,
                                                         _bFactor, _cFactor, out windowWidth, out windowCenter))
            {
                ChangeWindowing(windowCenter, windowWidth);
            }
        }

        private void EndBrightnessContrast()
        {
            // Both commits go through setters that only mark the image modified. The rendered
            // image already shows these values.
            WindowWidth = _tempWindowWidth;
            WindowCenter = _tempWindowCenter;
        }

        /// <summary>
        /// 밝기 및 대비 임시 값 업데이트 ( 픽셀 값 변경 )
        /// </summary>
        /// <param name="addWindowCenter"></param>
        /// <param name="addWindowWidth"></param>
        private void ChangeWindowing(double addWindowCenter, double addWindowWidth)
        {
            // Offsets are always added to the committed values, not to the last temp values, so a
            // drag never piles up. Committed center 10 plus an offset of 300 gives 310, which is
            // clamped to 255.
            _tempWindowCenter = _windowCenter + addWindowCenter;
            _tempWindowWidth = _windowWidth + addWindowWidth;

            _tempWindowCenter = CheckBrightnessInRange(_tempWindowCenter);
            _tempWindowWidth = CheckContrastInRange(_tempWindowWidth);

            // sharpenChanged=false reuses the cached sharpened buffer, so a drag only redoes the
            // cheaper steps. UpdateUI(true) also asks the view to update its layout.
            ApplyImageProcessing(false);
            UpdateUI(true);
        }

        /// <summary>
        /// 내부적으로 밝기 조정 범위 체크
        /// </summary>
        /// <param name="level"></param>
        /// <returns></returns>
        private double CheckBrightnessInRange(double level)
        {
            // Clamps to the center range from SetDefaultInfo8; for example 300 becomes 255 and
            // -400 becomes -255.
            if (level > _maxWindowCenter)
            {
                level = _maxWindowCenter;
            }
            else if (level < _minWindowCenter)
            {
                level = _minWindowCenter;
            }

            return level;
        }

        /// <summary>
        /// 내부적으로 대비 조정 범위 체크
        /// </summary>
        /// <param name="level"></param>
        /// <returns></returns>
        private double CheckContrastInRange(double level)
        {
            // Clamps to the width range; for example -150 becomes -100 and 400 becomes 255.
            if (level > _maxWindowWidth)
            {
                level = _maxWindowWidth;
            }
            else if (level < _minWindowWidth)
            {
                level = _minWindowWidth;
            }

            return level;
        }

        #endregion Brightness And Contrast

        #region FineRotation

        private void FineRotation(Point point, MouseDragType type)
        {
            switch (type)
            {
                case MouseDragType.LeftPress:
                    StartRotation(point);
                    break;

                case MouseDragType.LeftDrag:
                    SetRotation(point);
                    break;

                case MouseDragType.LeftRelease:
                    // The release ends any crop editor move and stops the rotation drag until the
                    // next valid press.
                    _editor?.EndCropViewMove();
                    _isRotationDragging = false;

                    break;
                default:
                    break;
            }
        }

        private void StartRotation(Point point)
        {
            _dragStartPoint = point;

            // The pivot is the canvas center shifted by the pan offset. A press within 10 units of
            // it is ignored, because the angle of such a short vector changes wildly with small
            // moves.
            _centerPoint = new Point(_cropView.ActualWidth * 0.5 + ImgLeft, _cropView.ActualHeight * 0.5 + ImgTop);
            _startDragVector = Point.Subtract(_dragStartPoint, _centerPoint);
            _startAngle = Angle;

            if (_startDragVector.Length < 10)
            {
                _isRotationDragging = false;
                return;
            }

            _isRotationDragging = true;
        }

        private void SetRotation(Point point)
        {
            if (!_isRotationDragging) return;

            // This pivot is the plain canvas center. The vector is normalized, but
            // Vector.AngleBetween gives the same signed degrees whatever the lengths.
            Point center = new Point(_cropView.ActualWidth / 2, _cropView.ActualHeight / 2);

            Vector currentDragVector = point - center;

            // 마우스 좌표가 거리가 너무 가까울시
            if (currentDragVector.Length < 10)
            {
                return;
            }

            currentDragVector.Normalize();

            double angleDiff = Vector.AngleBetween(_startDragVector, currentDragVector);

            // The result is the start angle plus the signed sweep, up to plus or minus 180
            // degrees. A start of 10 and a sweep of -30 gives -20, which AngleWrapping turns into
            // 340.
            double angle = _startAngle + angleDiff;

            AngleWrapping(angle);
        }

        private void AngleWrapping(double changeAngle)
        {
            // C# remainder keeps the sign, so -20 % 360 is -20 and gets 360 added to give 340,
            // while 390 becomes 30.
            changeAngle %= 360;

            if (changeAngle < 0)
            {
                changeAngle += 360;
            }

            Angle = changeAngle;
            ImageChanged();
        }
        #endregion FineRotation

        #region Crop

        private void CropView(Point point, MouseDragType type)
        {
            switch (type)
            {
                // Plain mouse moves only hit-test the editor to choose a cursor.
                case MouseDragType.Move:
                    DetectHit(point);
                    break;

                case MouseDragType.LeftPress:
                    // _editor exists only while crop mode is active; a save clears it.
                    if (_editor == null) break;
                    // The first press draws a new crop area. Later presses start moving a handle
                    // or the area, if MoveCropView finds one under the press.
                    if (!_editor.IsCropAreaCreated)
                    {
                        _editor.CreateCropView(point);
                    }
                    else
                    {
                        MoveCropView(point);
                    }
                    break;

                case MouseDragType.LeftDrag:
                    if (_editor == null) break;
                    _editor.MoveCropEditor(point);
                    break;

                case MouseDragType.LeftRelease:
                    if (_editor != null)
                    {
                        _editor.EndCropViewMove();
                        // On release the move ends and the modified flag is re-evaluated, since a
                        // crop area may now exist.
                        SetCropModified();
                    }
                    break;

                default:
                    break;
            }

            // The editor is redrawn after every crop event, including hover moves.
            _editor?.InvalidateVisual();
        }

        /// <summary>
        /// Hit 을 시도한 지점이 CropEditor에 Drag 가능한 Point 인지 확인 ( Corner Point, Edit )
        /// </summary>
        /// <param name="point"></param>
        private void DetectHit(Point point)
        {
            try
            {
                // On a hit, the editor's SelectedEditType tells which part is under the pointer,
                // and that picks the cursor.
                bool isHit = _editor.CheckDetectHit(point);
                if (isHit)
                {
                    // 마우스 커서 변경
                    CropCursorChange(_editor.SelectedEditType);
                }
                else
                {
                    CropCursorChange();
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        private void CropCursorChange(HitItemEditType hitType = HitItemEditType.None)
        {
            // Only an editor without an area leaves the cursor alone. With a null editor the
            // comparison is null == false, which is false, so the cursor is still reset.
            if (_editor?.IsCropAreaCreated == false) return;

            Cursor cursor = Cursors.Arrow;

            switch (hitType)
            {
                case HitItemEditType.Center:
                case HitItemEditType.HorizontalLine:
                    cursor = Cursors.SizeAll;
                    break;

                // Corner1 and Corner2 get opposite diagonal resize cursors. Any hit type not
                // listed falls back to the arrow.
                case HitItemEditType.Corner1:
                    cursor = Cursors.SizeNWSE;
                    break;

                case HitItemEditType.Corner2:
                    cursor = Cursors.SizeNESW;
                    break;
            }

            _cropView.Cursor = cursor;
        }

        #endregion

        private void OverlaySelected(OverlayType oldValue, OverlayType newValue)
        {
            // Leaving the old overlay runs first, so a crop save or fine-rotation bake is complete
            // before the new overlay sets itself up.
            OverlayUnSelected(oldValue);
            OverlaySelected(newValue);
        }

        private void OverlayUnSelected(OverlayType overlayType)
        {
            // Every overlay change hides the crop view. Only entering crop mode shows it again.
            CropVisible = false;

            switch (overlayType)
            {
                case OverlayType.Zoom:
                    ChangeCursor(OverlayType.None);
                    break;
                case OverlayType.CropImage:
                    SaveCropImage();
                    break;
                case OverlayType.FineRotation:
                    SaveFineRotation();
                    break;
            }
        }

        private void SaveFineRotation()
        {
            ChangeCursor(OverlayType.None);

            // A nonzero angle is baked into a new temp file. SaveRotatedImage reloads it and
            // resets Angle to 0, so the rotation is not applied twice.
            if (_angle != 0)
            {
                SaveRotatedImage(CurrentImageSource, Angle, OriginImageWidth, OriginImageHeight, false);
            }

            IsFineRotationChecked = false;
            AngleLineVisible = false;
        }

        private void OverlaySelected(OverlayType overlayType)
        {
            // The cursor is set first for every overlay. Overlays not listed below need no further
            // setup.
            ChangeCursor(overlayType);

            switch (overlayType)
            {
                case OverlayType.CropImage:
                    CropVisible = true;
                    GridLineVisible = false;

                    CreateCropEditor();
                    break;
                case OverlayType.FineRotation:
                    CreateFineRotation();
                    break;

                case OverlayType.BrightnessContrast:
                    StartBrightnessContrast();
                    break;
                case OverlayType.Zoom:
                    break;
            }
        }

        #region Crop

        private void SaveCropImage()
        {
            // The flag is cleared through the backing field because the IsCropChecked setter would
            // assign SelectedOverlay again while this overlay change is in progress.
            if (_isCropChecked)
            {
                _isCropChecked = false;
                OnPropertyChanged(nameof(IsCropChecked));
            }

            try
            {
                if (_editor == null) return;

                if (!_editor.IsCropAreaCreated)
                {
                    // Entering crop mode without drawing an area counts as no edit, so the
                    // modified flag goes back to its value from before crop mode.
                    IsModified = _tempModified;
                    return;
                }

                CroppedBitmap croppedBitmap = new CroppedBitmap();

                // The crop rectangle is in canvas units and is mapped to pixels by removing the
                // centering offset and dividing by the zoom: a left of 150, an offset of 50 and a
                // scale of 0.5 give x 200. The pan offset is 0 here, because entering crop mode
                // refit the image and crop mode blocks panning and zooming.
                int x = (int)((_editor.CropRect.Left - _imageCenterLeft) / ImageScale);
                int y = (int)((_editor.CropRect.Top - _imageCenterTop) / ImageScale);
                int cropWidth = (int)(_editor.CropRect.Width / ImageScale);
                int cropHeight = (int)(_editor.CropRect.Height / ImageScale);

                croppedBitmap.BeginInit();
                // new Int32Rect(수평 오프셋, 수직 오프셋 ,수평 너비, 수직 높이 ) 
                croppedBitmap.SourceRect = new Int32Rect(x, y, cropWidth, cropHeight);

                // Crops the base buffer, which CreateCropEditor already replaced with the rotated
                // and flipped version, so the rectangle lines up with what the user saw.
                BitmapSource bitmapsourceCrop = BitmapSource.Create(OriginImageWidth
                                                                    , OriginImageHeight
                                                                    , DpiX, DpiY
                                                                    , _imagePixelFormat
                                                                    , null
                                                                    , _originPixel
                                                                    , ImageStride);

                bitmapsourceCrop.Freeze();
                croppedBitmap.Source = bitmapsourceCrop;
                croppedBitmap.EndInit();

                // Angle is 0 after CreateCropEditor's ArrangeImage, so this writes the crop
                // unrotated into a new temp file and records it in the history.
                SaveRotatedImage(croppedBitmap, _angle, cropWidth, cropHeight, true);

                bitmapsourceCrop = null;
                croppedBitmap.Freeze();
                croppedBitmap = null;
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
            finally
            {
                // Whatever the outcome, the cursor is reset and the editor is detached and
                // released, so the next crop session starts with a new editor.
                CropCursorChange();
                ClearCropEditor();
            }
        }

        private void CropEditorChanged()
        {
            // The checkbox and the overlay stay in step: checking enters crop mode and unchecking
            // returns to no overlay.
            if (_isCropChecked)
            {
                SelectedOverlay = OverlayType.CropImage;
            }
            else
            {
                SelectedOverlay = OverlayType.None;
            }
        }

        private void CreateCropEditor()
        {
            // The modified state is remembered so that an abandoned crop session can restore it.
            _tempModified = _isModified;

            if (_editor == null)
            {
                _editor = new CropEditor(SelectedCropType);
                _editor.CropChangedEvent += _editor_CropChangedEvent;
                _editor.ClearCropAreaEvent += _editor_ClearCropAreaEvent;
            }

            // The current rotation and flip are baked into a "raw" file and reloaded first, so the
            // crop rectangle maps onto upright pixels with no display transforms left.
            SaveCurrentImage();
            ArrangeImage();

            // The editor is placed over the image's on-canvas rectangle, the centering offset
            // included.
            _cropView.AddCropEditor(_editor, ImgLeft + _imageCenterLeft, ImgTop + _imageCenterTop, ImageWidth, ImageHeight);
            SetCropModified();
        }

        private void _editor_ClearCropAreaEvent()
        {
            // 우선 크롭 일 때만 처리
            ChangeCursor(OverlayType.CropImage);
        }

        private void SaveCurrentImage()
        {
            // The raw snapshot file is added to _tempEditFileList, so Dispose deletes it.
            string saveFile = CommonUtility.GetNextFileName(_editImagePath, "raw");
            _tempEditFileList.Add(saveFile);

            // The snapshot is made from the unadjusted base buffer. Brightness, sharpen and invert
            // remain settings and are reapplied to the reloaded pixels. This snapshot is not added
            // to the undo history.
            BitmapSource bitmapsource = BitmapSource.Create(OriginImageWidth, OriginImageHeight
                                                            , DpiX, DpiY
                                                            , _imagePixelFormat, null
                                                            , _originPixel
                                                            , ImageStride);

            SaveRotateBy90Image(bitmapsource, Angle, saveFile);
            _currentEditImagePath = saveFile;
        }

        private void _editor_CropChangedEvent()
        {
            // Runs the change on the crop view's dispatcher, whichever thread raised the editor
            // event.
            _cropView.Dispatcher.Invoke(() =>
            {
                // 이미지 편집이 완료되면 IsModified 이벤트 실행
                ImageChanged();
            });
        }

        private void ChangeCropType(bool updateUI = true)
        {
            // Outside crop mode, or before an editor exists, there is nothing to resize.
            if (_editor == null || SelectedOverlay != OverlayType.CropImage) return;

            _editor.SelectedCropType = SelectedCropType;
            _cropView.refresh(_editor, ImgLeft + _imageCenterLeft, ImgTop + _imageCenterTop, ImageWidth, ImageHeight, updateUI);
            SetCropModified();
        }

        private void SetCropModified()
        {
            // Only an existing crop area counts as an edit. Otherwise the state from before crop
            // mode applies.
            if (_editor.IsCropAreaCreated)
            {
                // 임시 값이 아닌 크롭된 이미지가 Image Edit 화면에 실제 표시될 때
                IsModified = true;
            }
            else
            {
                // 크롭 모드에 들어와도 마우스 드래그가 없다면 수정 활성화 전 IsModifed로 변경 
                IsModified = _tempModified;
            }
        }

        #endregion Crop

        #region FineRotation

        private void CreateFineRotation()
        {
            // Existing rotation or flip is baked first, so fine rotation always starts from angle
            // 0 on upright pixels.
            if (Angle != 0 || IsVerticalFilp || IsHorizontalFilp)
            {
                SaveCurrentImage();
                ArrangeImage();
            }

            IsFineRotationChecked = true;
            AngleLineVisible = true;

            FitOnImage();
        }
        #endregion

        /// <summary>
        /// 마우스 커서 변경( Custom POINT 값)
        /// </summary>
        /// <param name="overlay"></param>
        private void ChangeCursor(OverlayType overlay)
        {
            // Falls back to the arrow cursor. The finally block assigns the cursor even if a
            // resource lookup or cursor creation throws.
            Cursor cursor = Cursors.Arrow;

            BitmapSource bitMap = null;
            int ycorrection = 0;

            try
            {
                switch (overlay)
                {
                    case OverlayType.Panning:
                        bitMap = Application.Current.FindResource("PanningCursorIcon") as BitmapSource;
                        break;
                    case OverlayType.Zoom:
                        bitMap = Application.Current.FindResource("ZoomCursorIcon") as BitmapSource;
                        break;
                    case OverlayType.BrightnessContrast:
                        bitMap = Application.Current.FindResource("BrightnessContrastCursorIcon") as BitmapSource;
                        break;
                    case OverlayType.CropImage:
                        bitMap = Application.Current.FindResource("CropCursorIcon") as BitmapSource;
                        break;
                    case OverlayType.FineRotation:
                        // The fine-rotation cursor alone gets a vertical correction of 25, passed
                        // to CursorHelper.CreateCursor with its bitmap.
                        ycorrection = 25;
                        bitMap = Application.Current.FindResource("FineRotationCursorIcon") as BitmapSource;
                        break;
                    default:

                        break;
                }

                if (bitMap != null)
                {
                    cursor = CursorHelper.CreateCursor(bitMap, ycorrection);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
            finally
            {
                _cropView.Cursor = cursor;
            }
        }

        private void ClearCropEditor()
        {
            if (_editor == null) return;

            // Removes the editor from the view and detaches both event handlers before dropping
            // the reference, so the discarded editor no longer calls back into this object.
            _cropView.ClearCropEditor(_editor);
            _editor.CropChangedEvent -= _editor_CropChangedEvent;
            _editor.ClearCropAreaEvent -= _editor_ClearCropAreaEvent;
            _editor = null;
            CleanUpMemory();
        }

        private void MoveCropView(Point point)
        {
            _dragStartPoint = point;

            // Only the center and the corner handles start a move. A HorizontalLine hit changes
            // the cursor but does not move anything on press.
            switch (_editor.SelectedEditType)
            {
                case HitItemEditType.Center:
                case HitItemEditType.Corner1:
                case HitItemEditType.Corner2:
                    _editor.StartMoveCropEditor(point);
                    break;
            }
        }

        private void Panning(Point point, MouseDragType type)
        {
            switch (type)
            {
                case MouseDragType.LeftPress:
                    _dragStartPoint = point;
                    // The press stores both the pointer and the image position, so each drag
                    // places the image at its start position plus the total pointer offset, with
                    // no rounding drift.
                    _panningLeftTopPosition = new Point(ImgLeft, ImgTop);
                    break;

                case MouseDragType.LeftDrag:
                    // point, after ExtensionUtility.Subtract with the press point, is added to the
                    // stored start position. A press at (100,100) with ImgLeft 20 followed by a
                    // drag to (130,90) gives an offset of (30,-10), so ImgLeft becomes 50.
                    ExtensionUtility.Subtract(ref point, _dragStartPoint);

                    ImgLeft = _panningLeftTopPosition.X + point.X;
                    ImgTop = _panningLeftTopPosition.Y + point.Y;
                    break;

                case MouseDragType.LeftRelease:

                    break;
                default:
                    break;
            }
        }

        private void _viewControl_OnMouseWheelEvent(double zoomFactor, Point point)
        {
            // Crop 또는 FineRotation 상태에서는 마우스 휠 되지 않게 처리
            if (SelectedOverlay == OverlayType.CropImage || SelectedOverlay == OverlayType.FineRotation) return;

            // The zoom is centered on the pointer rather than on the canvas.
            ZoomImageFromMousePointer(zoomFactor, point);
        }

        #region OnRender

        private void OnRender(DrawingContext drawingContext)
        {
            // The image is drawn here only in fine rotation. The Xor of the whole canvas and the
            // image rectangle covers only the area outside the image, which _backBrush dims.
            if (SelectedOverlay != OverlayType.FineRotation) return;

            DrawingImage(drawingContext);

            Rect rect1 = new Rect(0, 0, _cropView.ActualWidth, _cropView.ActualHeight);
            Rect rect2 = new Rect(ImgLeft + _imageCenterLeft, ImgTop + _imageCenterTop, (int)ImageWidth, (int)ImageHeight);

            CombinedGeometry combinedGeometry = new CombinedGeometry(new RectangleGeometry(rect1), new RectangleGeometry(rect2));
            combinedGeometry.GeometryCombineMode = GeometryCombineMode.Xor;

            drawingContext.DrawGeometry(_backBrush, null, combinedGeometry);
        }

        /// <summary>
        /// 이미지 그리기
        /// </summary>
        /// <param name="drawingContext"></param>
        private void DrawingImage(DrawingContext drawingContext)
        {
            // The transforms are pushed in order: move to the on-canvas position, scale with zoom
            // and flip, then rotate about the image center in unscaled pixel units. The pops at
            // the end match the pushes, with the rotation popped only if it was pushed.
            bool isRotated = Angle != 0;

            // 이미지 이동
            drawingContext.PushTransform(new TranslateTransform(ImgLeft + _imageCenterLeft, ImgTop + _imageCenterTop));

            // 확대 비율
            drawingContext.PushTransform(new ScaleTransform(DisplayImageScaleX, DisplayImageScaleY));

            if (isRotated)
            {
                // 확대한 비율 만큼 회전 비율 적용
                drawingContext.PushTransform(new RotateTransform(Angle, OriginImageWidth / 2f, OriginImageHeight / 2f));
            }

            // 실제 이미지 Draw
            drawingContext.DrawImage(_currentImageSource, new Rect(0, 0, OriginImageWidth, OriginImageHeight));

            if (isRotated)
            {
                drawingContext.Pop();
            }

            drawingContext.Pop();
            drawingContext.Pop();
        }
        #endregion OnRender

        #region Rotation

        private void RotationImage(RotationType rotationType)
        {
            try
            {
                Rotation(rotationType);
                FitOnImage();
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        /// <summary>
        /// 이미지 돌리기
        /// </summary>
        /// <param name="rotateType"></param>
        private void Rotation(RotationType rotateType)
        {
            try
            {
                // With exactly one flip active, left and right are swapped so the visible turn
                // matches the button.
                ConvertRotation(ref rotateType);

                double changeAngle = _angle;
                bool isAngleChanged = false;

                switch (rotateType)
                {
                    case RotationType.RotateLeft90:
                        changeAngle = Rotation(changeAngle, false);
                        isAngleChanged = true;
                        break;

                    case RotationType.RotateRight90:
                        changeAngle = Rotation(changeAngle);
                        isAngleChanged = true;
                        break;

                    case RotationType.RotateVertical:

                        FlipImage();
                        break;

                    case RotationType.RotateHorizontal:

                        FlipImage(false);
                        break;
                }

                if (isAngleChanged)
                {
                    // 360 wraps to 0, and any negative result becomes 270, not the result plus
                    // 360. This matches only a single 90-degree step left from 0, so other
                    // negative values would also end up at 270.
                    if (changeAngle == 360)
                    {
                        changeAngle = 0;
                    }

                    if (changeAngle < 0)
                    {
                        changeAngle = 270;
                    }

                    Angle = changeAngle;
                }

                // Flips also mark the image modified, although they change no angle.
                ImageChanged();
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        /// <summary>
        /// 이미지 뒤집기
        /// </summary>
        /// <param name="isHorizontal"></param>
        private void FlipImage(bool isHorizontal = true)
        {
            // 스캐일 값에 -1을 곱해가며 뒤집기를 진행, 하지만 이 경우 중심을 기준으로 뒤집히는 것이 아닌, 기본 (0,0) 위치를 기준으로 뒤집히기 때문에 위치를 변경해줘야함.
            if (isHorizontal)
            {
                // The setter re-announces DisplayImageScaleX, and the flag is toggled to track the
                // new state.
                ScaleX *= -1;
                IsHorizontalFilp = !_isHorizontalFilp;
            }
            else
            {
                ScaleY *= -1;
                IsVerticalFilp = !_isVerticalFilp;
            }
        }

        /// <summary>
        /// 이미지 원본 사이즈
        /// </summary>
        /// <param name="imageW"></param>
        /// <param name="imageH"></param>
        private void GetImageOriginSize(out double imageW, out double imageH)
        {
            try
            {
                // At exactly 90 or 270 degrees the width and height are swapped, so a 4000x3000
                // image fits as 3000x4000. Other angles fit the unrotated size.
                imageW = OriginImageWidth;
                imageH = OriginImageHeight;

                if (IsRotatedRightAngle)
                {
                    imageW = OriginImageHeight;
                    imageH = OriginImageWidth;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 마우스 좌표를 조준점으로 이미지를 확대 / 축소 시키는 것이 아닌 마우스를 중심으로 확대 / 축소
        /// </summary>
        /// <param name="zoomFactor"></param>
        /// <param name="mousePosition"></param>
        private void ZoomImageFromMousePointer(double zoomFactor, Point mousePosition)
        {
            try
            {
                // 현재 마우스 좌표 계산 ( 이미지 scale, 마우스 좌표의 각각의 x, y, 초기 이미지 좌표 )
                Point relativPosition = ImageUtility.RelativePosition(mousePosition, ImageScale, ImgLeft, ImgTop);

                double tempScale = ImageScale * zoomFactor;

                ImageScale = tempScale;
                ImgLeft = mousePosition.X - (relativPosition.X * ImageScale);
                ImgTop = mousePosition.Y - (relativPosition.Y * ImageScale);

                // The on-canvas size follows the new zoom, so the crop and render code use the
                // zoomed dimensions.
                ImageWidth = ImageScale * OriginImageWidth;
                ImageHeight = ImageScale * OriginImageHeight;
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        /// <summary>
        /// 90도 단위 이미지 회전 각도 계산
        /// </summary>
        /// <param name="angle"></param>
        /// <param name="toRight"></param>
        /// <returns></returns>
        private double Rotation(double angle, bool toRight = true)
        {
            return OverlayUtility.FineRotateAngle(angle, toRight, 90);
        }
        #endregion Rotation

        /// <summary>
        /// 이미지 저장
        /// </summary>
        /// <param name="obj"></param>
        private void SaveClickImage(object obj)
        {
            // Nothing is saved unless the image is marked modified and a display bitmap exists.
            // The save button writes to the last-save copy, not to the edit path.
            if (!ImageModified()) return;

            SaveImage(true);
        }

        private void SaveImage(bool isTempSave = false)
        {
            // IsModified is cleared before a pending bake. SaveRotatedImage calls ImageChanged,
            // which sets it again, and that is why both branches clear _isModified afterwards.
            IsModified = false;
            _isImageChanged = true;

            if (SelectedOverlay == OverlayType.FineRotation)
            {
                if (_angle != 0)
                {
                    SaveRotatedImage(CurrentImageSource, Angle, OriginImageWidth, OriginImageHeight, false);

                    _isModified = false;
                }
            }
            // crop 상태에서 save 버튼 누른 경우
            else if (SelectedOverlay == OverlayType.CropImage)
            {
                // A crop is saved only when an area was drawn. Crop mode stays selected, but
                // SaveCropImage has removed its editor.
                if (_editor?.IsCropAreaCreated ?? false)
                {
                    SaveCropImage();
                    _isModified = false;
                }
            }

            // The final write uses the display bitmap, so brightness, contrast, sharpen and invert
            // are included, along with any remaining Angle and flip.
            if (isTempSave)
            {
                SaveRotateBy90Image(CurrentImageSource, Angle, _lastSavedImagePath);
            }
            else
            {
                SaveRotateBy90Image(CurrentImageSource, Angle, _editImagePath);
            }
        }

        /// <summary>
        /// 이미지 저장( 윈도우 종료시 확인 메세지 표출 )
        /// </summary>
        private void SaveImageWithConfirmation(out bool closeWindow)
        {
            closeWindow = true;

            // The dialog flow is chosen by the mode in ImageEditConfigModel, not by the
            // CurrentMode property of this view model.
            ProgramMode currentmode = ImageEditConfigModel.Handle.CurrentMode;

            try
            {
                switch (currentmode)
                {
                    case ProgramMode.SDi:
                        // In SDi mode, when nothing changed, the method returns with closeWindow
                        // still true and no dialog; a copy saved by the save button goes to the
                        // edit path.
                        if (!ImageModified())
                        {
                            CopyImageResult(false);
                            return;
                        }

                        // Only SDi reaches here when the image is modified. The dialog result
                        // decides what is written and whether the window closes.
                        SaveImageForOne2_1(true, out closeWindow);
                        break;

                    case ProgramMode.SDFi:
                        SaveImageForOne2_2(true, out closeWindow);
                        break;
                    default:
                        SaveImageForDefault();
                        break;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                // A failed save keeps the window open, so the edits are not lost.
                closeWindow = false;
            }
        }
        public void SaveImageForOne2_1(bool canCanceled, out bool closeWindow)
        {
            // Modal dialog owned by the editor window when one is set, otherwise by the main
            // window. Its SaveResult drives SaveOne2Image.
            One2MessageBox messageBox = new One2MessageBox(canCanceled, ImageEditConfigModel.Handle.PixelspacingExists);
            messageBox.Owner = _windowView == null ? Application.Current.MainWindow : _windowView;
            messageBox.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            messageBox.ShowDialog();

            SaveOne2Image(messageBox.SaveResult, out closeWindow);
        }

        private void SaveOne2Image(ImageEditSaveType saveType, out bool closeWindow)
        {
            closeWindow = true;

            try
            {
                if (saveType == ImageEditSaveType.Cancel)
                {
                    closeWindow = false;
                    return;
                }

                // Leaving crop or fine rotation first bakes any pending crop or rotation through
                // OverlayUnSelected, before the chosen save runs.
                if (_selectedOverlay == OverlayType.CropImage ||
                        _selectedOverlay == OverlayType.FineRotation)
                {
                    SelectedOverlay = OverlayType.None;
                }

                switch (saveType)
                {
                    // Closing without saving replaces the edit file with the last save-button
                    // copy, if that copy exists.
                    case ImageEditSaveType.CloseWithoutSaving:
                        ImageEditConfigModel.Handle.AppExitCode = ExitCodeType.No_Mea;
                        CopyImageResult(false);
                        break;
                    case ImageEditSaveType.Measurement:
                        ImageEditConfigModel.Handle.AppExitCode = ExitCodeType.Measure;
                        SaveImage();
                        break;
                    case ImageEditSaveType.Save:
                        ImageEditConfigModel.Handle.AppExitCode = ExitCodeType.Save;
                        SaveImage();
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                closeWindow = false;
            }
        }

        public void SaveImageForOne2_2(bool canCanceled, out bool closeWindow)
        {
            bool isSaved = false;
            closeWindow = true;

            // An unmodified image skips every dialog, and CopyImageResult(false) still restores a
            // save-button copy to the edit path.
            if (_isModified)
            {
                if (_isSDFiCall)
                {
                    isSaved = SaveImageForSDFi();
                }
                else
                {
                    var saveResult = AskToSaveImageForOne2V2(canCanceled);

                    switch (saveResult)
                    {
                        case ImageEditSaveType.Cancel:
                            closeWindow = false;
                            return;
                        case ImageEditSaveType.Measurement:
                            SaveImage();
                            ImageEditConfigModel.Handle.AppExitCode = ExitCodeType.Measure;
                            isSaved = true;
                            break;
                        case ImageEditSaveType.Save:
                            SaveImage();
                            ImageEditConfigModel.Handle.AppExitCode = ExitCodeType.Save;
                            isSaved = true;
                            break;
                        case ImageEditSaveType.CloseWithoutSaving:
                            ImageEditConfigModel.Handle.AppExitCode = ExitCodeType.No_Mea;
                            break;
                    }
                }
            }

            // Saved results are mirrored into the last-save copy. Otherwise that copy replaces the
            // edit file, as long as both files exist.
            CopyImageResult(isSaved);
        }

        /// <summary>
        /// 1 : 2 Ver2 ImageEdit 화면에서 저장여부 결과 받기
        /// </summary>
        /// <returns></returns>
        private ImageEditSaveType AskToSaveImageForOne2V2(bool canCanceled)
        {
            try
            {
                // The remembered auto-save answer is cleared before this dialog. The canCanceled
                // flag picks the button set that includes an extra choice.
                ImageEditConfigModel.Handle.IsAutoSave = false;

                CustomMessageBoxButton buttonType = canCanceled ? CustomMessageBoxButton.CMMo : CustomMessageBoxButton.CMM;

                var messageBox = new One2V2MessageBox(StringResource.Find("EditImage_Title"), buttonType, StringResource.Find("One2EditImage_SaveMessage"))
                { Owner = _windowView == null ? Application.Current.MainWindow : _windowView, WindowStartupLocation = WindowStartupLocation.CenterOwner };

                messageBox.ShowDialog();

                return messageBox.SaveResult;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 종료시 파일 복사
        /// </summary>
        /// <param name="isSaved"></param>
        private void CopyImageResult(bool isSaved)
        {
            // Does nothing unless both files exist, which needs at least one save-button save. A
            // save copies the edit file over the last-save copy; otherwise the last-save copy
            // becomes the edit file.
            if (!File.Exists(_lastSavedImagePath) || !File.Exists(_editImagePath))
            {
                return;
            }

            if (isSaved)
            {
                File.Copy(_editImagePath, _lastSavedImagePath, true);
            }
            else
            {
                File.Copy(_lastSavedImagePath, _editImagePath, true);
            }
        }

        /// <summary>
        /// 이미지 저장 ( SDFi )
        /// </summary>
        private bool SaveImageForSDFi()
        {
            bool isSaved = false;

            // Returns false without a prompt when nothing changed.
            if (!IsModified) return isSaved;

            try
            {
                // When the user chose not to be asked again, the stored answer is reused.
                // Otherwise the dialog result and its "don't show" choice are stored for later
                // closes.
                if (!ImageEditConfigModel.Handle.DontAskAutoSave)
                {
                    var messageBox = new One2V2MessageBox(StringResource.Find("EditImage_Title"), CustomMessageBoxButton.CM, StringResource.Find("One2EditImage_SaveMessage"));
                    messageBox.Owner = _windowView == null ? Application.Current.MainWindow : _windowView;
                    messageBox.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    messageBox.ShowDialog();

                    ImageEditConfigModel.Handle.DontAskAutoSave = messageBox.DontShowThisMessage;
                    ImageEditConfigModel.Handle.IsAutoSave = messageBox.MessageResult == MessageBoxResult.OK;

                    isSaved = ImageEditConfigModel.Handle.IsAutoSave;
                }
                else
                {
                    isSaved = ImageEditConfigModel.Handle.IsAutoSave;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                isSaved = false;
            }
            finally
            {
                // The save runs in finally only when the answer was yes. An exception has already
                // set isSaved to false.
                if (isSaved)
                {
                    SaveImage();
                }
            }

            return isSaved;
        }

        /// <summary>
        /// 이미지 저장( 기본 )
        /// </summary>
        private void SaveImageForDefault()
        {
            bool isSaved = false;

            if (_isModified)
            {
                // The overlay is left before saving, so a pending crop or fine rotation is baked
                // and the crop editor released.
                if (AskToSaveImageForOneClick())
                {
                    SelectedOverlay = OverlayType.None;
                    SaveImage();
                    isSaved = true;
                }
            }

            CopyImageResult(isSaved);
        }

        private bool ImageModified()
        {
            // Both a modified flag and a display bitmap are required before any save path writes a
            // file.
            if (!_isModified || CurrentImageSource == null) return false;

            return true;
        }

        /// <summary>
        /// 수정 이미지 저장 여부 확인 메세지 표출 ( 1:1 All Same )
        /// </summary>
        /// <returns></returns>
        private bool AskToSaveImageForOneClick()
        {
            // A remembered answer skips the dialog. Otherwise the answer and the "don't ask"
            // choice are both stored for the next close.
            if (ImageEditConfigModel.Handle.DontAskAutoSave) return ImageEditConfigModel.Handle.IsAutoSave;

            MessageBoxResult result = ShowAskMessageForOneClick(MessageBoxImage.Question, StringResource.Find("SDFi_EditImage_SaveMessage"), out bool isChecked);
            ImageEditConfigModel.Handle.DontAskAutoSave = isChecked;
            ImageEditConfigModel.Handle.IsAutoSave = result == MessageBoxResult.OK;

            return ImageEditConfigModel.Handle.IsAutoSave;
        }


        /// <summary>
        /// 수정 이미지 저장 여부 확인 메세지 표출 ( 1:1, 1:2 ver1 )
        /// </summary>
        /// <param name="messageImg"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        private MessageBoxResult ShowAskMessageForOneClick(MessageBoxImage messageImg, string message, out bool dontShowThisMessage)
        {
            #region MessageBox

            var messageBox = new OneClickMessageBox(CustomMessageBoxButton.CM,
                                                    messageImg, message);

            messageBox.Owner = _windowView == null ? Application.Current.MainWindow : _windowView;
            messageBox.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            messageBox.ShowDialog();

            dontShowThisMessage = messageBox.DontShowThisMessage;
            return messageBox.MessageResult;
            #endregion
        }

        private MessageBoxResult ShowMessage(CustomMessageBoxButton buttonType, MessageBoxImage messageImg, params object[] messages)
        {
            BaseMessageBox messageBox;

            // The dialog style follows the program mode: every mode except SDFi uses the one-click
            // box.
            if (IsNormalMode)
            {
                messageBox = new OneClickMessageBox(buttonType, messageImg, messages);
            }
            else
            {
                messageBox = new One2V2MessageBox(buttonType, messages);
            }

            messageBox.Owner = _windowView == null ? Application.Current.MainWindow : _windowView;
            messageBox.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            messageBox.ShowDialog();

            return messageBox.MessageResult;
        }

        /// <summary>
        /// 회전된 이미지 저장
        /// </summary>
        /// <param name="imageSource"></param>
        /// <param name="angle"></param>
        /// <param name="originWidth"></param>
        /// <param name="originHeight"></param>
        /// <param name="isCropped"></param>
        private void SaveRotatedImage(ImageSource imageSource, double angle, int originWidth, int originHeight, bool isCropped)
        {
            string tempFilePath = string.Empty;

            try
            {
                Log.Debug("save rotated image");

                // Each bake gets its own numbered temp file beside the edit path, so earlier
                // history entries keep their files.
                tempFilePath = CreateTempEditFile(_editImagePath);

                // The format follows the original file's extension. For fine rotation, both
                // branches rotate _originPixel rather than imageSource, so the adjustments stay
                // settings and are reapplied after reload.
                if (Path.GetExtension(_originImgPath).ToLowerInvariant() == ".png")
                {
                    SaveRotatedPngImage(imageSource, angle, originWidth, originHeight, tempFilePath, isCropped);
                }
                else
                {
                    // 크롭 JpegBitmapSource
                    if (isCropped)
                    {
                        // Crops for non-PNG originals are encoded as JPEG at quality 70, with no
                        // rotation, since Angle is already 0 after the crop's preparation.
                        if (imageSource is BitmapSource source)
                        {
                            var jpegEncoder = new JpegBitmapEncoder();
                            jpegEncoder.QualityLevel = 70;
                            jpegEncoder.Frames.Add(BitmapFrame.Create(source));

                            using (FileStream fs = new FileStream(tempFilePath, FileMode.Create))
                            {
                                jpegEncoder.Save(fs);
                            }
                        }
                    }
                    else
                    {
                        // 각도 회전
                        SaveRotatedImageToFile(originWidth, originHeight, angle, tempFilePath);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
            finally
            {
                // The finally block always moves to the new file, marks the image modified,
                // records a history entry and reloads. ArrangeImage resets Angle and the flips, so
                // the baked rotation is not shown twice.
                _currentEditImagePath = tempFilePath;

                ImageChanged();
                SaveCurrentState(false);
                ArrangeImage();
            }
        }

        /// <summary>
        /// 회전된 이미지 저장
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="angleDegrees"></param>
        /// <param name="savePath"></param>
        public void SaveRotatedImageToFile(int width, int height, double angleDegrees, string savePath)
        {
            // Rows are assumed to be width*4 bytes; a width of 1000 gives 4000 bytes per row, and
            // the buffer size is height times that.
            int stride = width * (32 / 8);   // 1픽셀 = 32비트 (4byte)
            int fullSize = height * stride;              // 전체 필요 버퍼

            // 바이트 배열을 unmanaged memory로 고정
            GCHandle handle = GCHandle.Alloc(_originPixel, GCHandleType.Pinned);
            try
            {
                IntPtr ptr = handle.AddrOfPinnedObject();

                // BitmapSource 생성
                var wbmp = BitmapSource.Create(
                        pixelWidth: width,
                        pixelHeight: height,
                        dpiX: 96,
                        dpiY: 96,
                        pixelFormat: PixelFormats.Bgra32,
                        palette: null,
                        buffer: ptr,
                        bufferSize: fullSize,
                        stride: stride);

                // 렌더링용 DrawingVisual + RenderTargetBitmap
                DrawingVisual drawingVisual = new DrawingVisual();
                using (DrawingContext dc = drawingVisual.RenderOpen())
                {
                    // 배경 clear
                    dc.DrawRectangle(Brushes.Transparent, null, new Rect(0, 0, width, height));

                    // Moving the center to the origin, rotating, then moving back turns the image
                    // about its center. The halves use integer division, so a width of 1001 gives
                    // 500.
                    dc.PushTransform(new TranslateTransform(width / 2, height / 2));
                    dc.PushTransform(new RotateTransform(angleDegrees));
                    dc.PushTransform(new TranslateTransform(-width / 2, -height / 2));
                    dc.DrawImage(wbmp, new Rect(0, 0, width, height));

                    dc.Pop(); dc.Pop(); dc.Pop();
                }

                // The output keeps the original width and height, so rotated corners beyond the
                // edges are cut off and the uncovered areas stay transparent. It is always
                // rendered at 96 dpi.
                var renderBmp = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
                renderBmp.Render(drawingVisual);

                using (FileStream fs = new FileStream(savePath, FileMode.Create, FileAccess.Write))
                {
                    PngBitmapEncoder encoder = new PngBitmapEncoder();
                    encoder.Frames.Add(BitmapFrame.Create(renderBmp));
                    encoder.Save(fs);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
            finally
            {
                if (handle.IsAllocated) handle.Free();
            }
        }

        /// <summary>
        /// 회전된 이미지 저장
        /// </summary>
        /// <param name="saveFilePath"></param>
        /// <param name="angle"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        private void SaveModifiedImageToPixelData(string saveFilePath, double angle, int width, int height)
        {
            try
            {
                // 그리기
                BitmapSource source = BitmapSource.Create(width, height
                                                        , DpiX, DpiY
                                                        , _imagePixelFormat, null
                                                        , _originPixel
                                                        , ImageStride);


                DrawingVisual drawingVisual = new DrawingVisual();
                using (DrawingContext dc = drawingVisual.RenderOpen())
                {
                    dc.PushTransform(new RotateTransform(angle, width / 2, height / 2));

                    dc.DrawImage(source, new Rect(0, 0, width, height));
                }

                // 비트맵 형식 변환( 위치랑 크기 만큼 변환)
                RenderTargetBitmap renderTargetBitmap = new RenderTargetBitmap(width, height
                                                                         , source.DpiX, source.DpiY
                                                                        , PixelFormats.Pbgra32);

                renderTargetBitmap.Render(drawingVisual);

                // 화질을 70%로 낮춰 저장
                var jpegEncoder = new JpegBitmapEncoder();
                jpegEncoder.QualityLevel = 70;
                jpegEncoder.Frames.Add(BitmapFrame.Create(renderTargetBitmap));

                using (FileStream fs = new FileStream(saveFilePath, FileMode.Create))
                {
                    jpegEncoder.Save(fs);
                }

                jpegEncoder = null;
                renderTargetBitmap.Freeze();
                source = null;
                renderTargetBitmap = null;
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
            finally
            {
                CleanUpMemory();
            }
        }

        private void ArrangeImage()
        {
            // The transforms are reset before the reload because the file being loaded already has
            // them baked in. The refit also resets zoom and pan.
            ResetTransformations();

            DisposeItem();
            LoadEditImage(_currentEditImagePath);
            FitOnImage(true);
        }

        /// <summary>
        /// 이미지 상태 초기화
        /// </summary>
        private void ResetTransformations()
        {
            // 이미지 뒤집기
            ScaleX = 1;
            ScaleY = 1;
            _isVerticalFilp = false;
            _isHorizontalFilp = false;

            // 각도
            Angle = 0;
        }

        private void DisposeItem()
        {
            _originPixel = null;
            _sharpenImageData = null;
            _processingData = null;

            // The old bitmap is frozen when possible before the reference is dropped, and then a
            // collection is forced.
            if (_currentImageSource != null)
            {
                if (_currentImageSource.CanFreeze)
                {
                    _currentImageSource.Freeze();
                }
            }

            _currentImageSource = null;

            CleanUpMemory();
        }

        private void SaveRotateBy90Image(ImageSource imageSource, double angle, string filePath)
        {
            // Creates the target folder if needed. The target's extension then picks PNG or JPEG
            // encoding.
            if (!Directory.Exists(Path.GetDirectoryName(filePath)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(filePath));
            }

            if (Path.GetExtension(filePath).ToLowerInvariant() == ".png")
            {
                SaveAnglePngImage(imageSource, angle, filePath);
                return;
            }

            SaveAngleJPEGImage(imageSource, angle, filePath);
        }

        private void SaveAngleJPEGImage(ImageSource imageSource, double angle, string filePath, int qualityLevel = 100)
        {
            try
            {
                if (_sharpenChecked)
                {
                    // JPEG quality is 100 by default and drops to 75 when sharpen is on.
                    qualityLevel = 75;
                }

                // == Rotation -> FlipImage 순서 대로 Transform 값 Setting
                TransformedBitmap transformedBitmap;

                TransformGroup transformGroup = new TransformGroup();

                // Rotation first, then the flip scale. A flip applied after a rotation mirrors
                // along the output's axes.
                transformGroup.Children.Add(new RotateTransform(angle));
                transformGroup.Children.Add(new ScaleTransform(ScaleX, ScaleY));

                transformedBitmap = new TransformedBitmap((BitmapSource)imageSource, transformGroup);
                transformedBitmap.Freeze();

                //== 화질을 낮춰 저장
                var jpegEncoder = new JpegBitmapEncoder();
                jpegEncoder.QualityLevel = qualityLevel;
                jpegEncoder.Frames.Add(BitmapFrame.Create(transformedBitmap));

                using (FileStream fs = new FileStream(filePath, FileMode.Create))
                {
                    jpegEncoder.Save(fs);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CleanUpMemory();
            }
        }

        private void SaveAnglePngImage(ImageSource imageSource, double angle, string filePath)
        {
            try
            {
                // 1. ImageSource를 BitmapSource로 캐스팅
                BitmapSource originalBitmapSource = imageSource as BitmapSource;
                // A non-bitmap source throws, and the catch below logs it and passes it on, so no
                // file is written.
                if (!(imageSource is BitmapSource))
                {
                    throw new ArgumentException("ImageSource가 BitmapSource가 아닙니다.");
                }

                // 2. 회전 적용
                TransformedBitmap rotated = new TransformedBitmap(originalBitmapSource, new RotateTransform(angle));

                // 3. 반전 적용
                ScaleTransform flipTransform = new ScaleTransform(ScaleX, ScaleY);

                TransformedBitmap transformedBitmap = new TransformedBitmap(rotated, flipTransform);

                // 4. PNG 파일로 저장
                SaveBitmap(transformedBitmap, filePath);
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                throw;
            }
        }

        private void SaveBitmap(ImageSource imageSource, string filePath)
        {
            try
            {
                BitmapSource originalBitmapSource = imageSource as BitmapSource;
                // A source that is not a BitmapSource writes no file and raises no error.
                if (originalBitmapSource != null)
                {
                    PngBitmapEncoder encoder = new PngBitmapEncoder();
                    encoder.Frames.Add(BitmapFrame.Create(originalBitmapSource));

                    using (FileStream fs = new FileStream(filePath, FileMode.Create))
                    {
                        encoder.Save(fs);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                throw;
            }
        }

        /// <summary>
        /// Bitmap Save
        /// </summary>
        /// <param name="imageSource"></param>
        /// <param name="angle"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="filePath"></param>
        /// <param name="isCropped"></param>
        private void SaveRotatedPngImage(ImageSource imageSource, double angle, int width, int height,
                                        string filePath, bool isCropped)
        {
            try
            {
                Bitmap bitmap;

                // A crop uses the bitmap passed in. Otherwise the unadjusted base buffer is
                // converted to a System.Drawing bitmap.
                if (isCropped)
                {
                    bitmap = ImageUtility.ConvertToBitmap((BitmapSource)imageSource);
                }
                else
                {
                    var source = BitmapSource.Create(width, height
                                                        , DpiX, DpiY
                                                        , _imagePixelFormat, null
                                                        , _originPixel
                                                        , ImageStride);

                    bitmap = ImageUtility.ConvertToBitmap(source);
                    source.Freeze();
                }

                // The copy decouples the drawing from the converted bitmap. The output canvas
                // keeps the input size, so rotated content past the edges is cut off and uncovered
                // corners stay transparent.
                using (var tempBitmap = new Bitmap(bitmap))
                using (var rotatedBitmap = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb))
                {
                    // 원본 비트맵의 DPI와 맞추기
                    rotatedBitmap.SetResolution(tempBitmap.HorizontalResolution, tempBitmap.VerticalResolution);

                    using (Graphics g = Graphics.FromImage(rotatedBitmap))
                    {
                        g.Clear(System.Drawing.Color.Transparent);

                        // The transforms are translate to center, rotate, then flip, and the image
                        // is drawn offset by half its size, so rotation and flip both happen about
                        // the center.
                        g.TranslateTransform(width / 2, height / 2);
                        g.RotateTransform((float)angle);
                        g.ScaleTransform((float)ScaleX, (float)ScaleY);
                        g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;

                        g.DrawImage(tempBitmap, -width / 2, -height / 2, width, height);
                    }

                    rotatedBitmap.Save(filePath, System.Drawing.Imaging.ImageFormat.Png);
                }

                bitmap = null;
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
            finally
            {
                CleanUpMemory();
            }
        }

        /// <summary>
        /// 이미지 반전 여부에 따른 회전 타입 변환
        /// </summary>
        /// <param name="rotateType"></param>
        private void ConvertRotation(ref RotationType rotateType)
        {
            // With no flip, or both flips (the same as a half turn), the direction is unchanged.
            // With exactly one flip, left and right swap.
            if (!IsFlipped) return;

            if (rotateType == RotationType.RotateLeft90)
            {
                rotateType = RotationType.RotateRight90;
            }
            else if (rotateType == RotationType.RotateRight90)
            {
                rotateType = RotationType.RotateLeft90;
            }
        }

        /// <summary>
        /// 원본 이미지에 각종 처리를 적용 하여 화면에 표시
        /// </summary>
        private void ApplyImageProcessing(bool sharpenChanged = true)
        {
            if (_originPixel == null) return;

            // The working buffer is allocated once per loaded file. DisposeItem clears it so that
            // a new file gets a new size.
            if (_processingData == null)
            {
                _processingData = new byte[_originPixel.Length];
            }
            // 원본 픽셀을 처리용 배열로 복사
            Buffer.BlockCopy(_originPixel, 0, _processingData, 0, _processingData.Length);

            GCHandle pinnedArray = default;

            try
            {
                // The sharpened buffer is made from the unadjusted copy, so the
                // brightness/contrast and invert steps run on it afterwards and never feed back
                // into sharpening.
                ApplySharpen(sharpenChanged);

                if (_sharpenLevel > 0 && _sharpenImageData != null)
                {
                    Buffer.BlockCopy(_sharpenImageData, 0, _processingData, 0, _processingData.Length);
                }

                // The temp values are truncated to int: 12.9 becomes 12 and -3.7 becomes -3.
                ImageUtility.ApplyBrightnessContrastColor((int)_tempWindowCenter, (int)_tempWindowWidth, _processingData);

                if (IsInverted)
                {
                    ImageUtility.ApplyInvertColor(_processingData);
                }

                if (_currentImageSource == null)
                {
                    _currentImageSource = new WriteableBitmap(
                            OriginImageWidth, OriginImageHeight,
                            DpiX, DpiY,
                            _imagePixelFormat,
                            null);
                }

                // The buffer is pinned so that WritePixels can read it through a pointer. The
                // finally block frees the handle even when an earlier step throws.
                pinnedArray = GCHandle.Alloc(_processingData, GCHandleType.Pinned);
                IntPtr pixelPtr = pinnedArray.AddrOfPinnedObject();

                _currentImageSource.WritePixels(new Int32Rect(0, 0, OriginImageWidth, OriginImageHeight),
                                                        pixelPtr, _processingData.Length, ImageStride);


                OnPropertyChanged("CurrentImageSource");
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
            finally
            {
                if (pinnedArray.IsAllocated)
                {
                    pinnedArray.Free();
                }

                CleanUpMemory();
            }
        }

        private void ApplySharpen(bool sharpenChanged)
        {
            // Recomputes only when asked and when sharpen is on. Otherwise the buffer from an
            // earlier pass stays as it is.
            if (sharpenChanged && _sharpenLevel > 0)
            {
                if (_sharpenImageData == null || _sharpenImageData.Length != _processingData.Length)
                {
                    _sharpenImageData = new byte[_processingData.Length];
                }

                ImageUtility.ApplySharpen(_processingData, ref _sharpenImageData, OriginImageWidth, OriginImageHeight, _sharpenLevel);
            }
        }

        /// <summary>
        /// 메모리 정리
        /// </summary>
        private void CleanUpMemory()
        {
            // Memory Cleanup
            GC.Collect();
            // A full blocking collection follows every image load, processing pass and save in
            // this class.
            GC.WaitForPendingFinalizers();
        }

        /// <summary>
        /// 이미지를 캔버스에 fit하게 보이도록 조정
        /// </summary>
        /// <param name="initImagePosition"></param>
        private void FitOnImage(bool initImagePosition = true)
        {
            try
            {
                // Without the view there is no canvas size, so nothing can be fitted.
                if (_cropView == null) return;

                //== 캔버스 사이즈
                double canvasW = _cropView.ActualWidth;
                double canvasH = _cropView.ActualHeight;

                //== 이미지 사이즈
                GetImageOriginSize(out double imageW, out double imageH);

                bool isFitToHorizontal = CommonUtility.IsFitToHorizontal(canvasW, canvasH, imageW, imageH, out double scale);
                imageW *= scale;
                imageH *= scale;

                FitOnImage(canvasW, canvasH, imageW, imageH, scale, isFitToHorizontal, initImagePosition);
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
            finally
            {
                // The view is refreshed even when fitting fails.
                UpdateUI();
            }
        }

        private void FitOnImage(double canvasW, double canvasH, double imageW, double imageH, double scale,
                                bool isFitToHorizontal, bool initImagePosition = true)
        {
            try
            {
                //== 캔버스와 이미지 배율이 동일하도록 조정
                if (isFitToHorizontal)
                {
                    ImageWidth = imageW;
                    ImageHeight = canvasH - 1;
                    FitToHorizontal(canvasW, imageW);
                }
                else
                {
                    ImageWidth = canvasW - 1;
                    ImageHeight = imageH;
                    FitToVertical(canvasH, imageH);
                }

                // With initImagePosition false, as ChangeStatus uses it, the current zoom and pan
                // are kept and only the size and centering are refreshed.
                if (initImagePosition)
                {
                    ImageScale = scale;
                    InitImagePosition();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 이미지 초기 x, y 값 (0,0)
        /// </summary>
        private void InitImagePosition()
        {
            // The fields are written directly to avoid the ImgLeft setter's UpdateUI call. The
            // FitOnImage caller refreshes the view once in its finally block.
            _imgLeft = _imgTop = 0;

            OnPropertyChanged(nameof(ImgLeft));
            OnPropertyChanged(nameof(ImgTop));
        }

        /// <summary>
        /// 이미지가 수평하게 Fit 하도록 이미지 보정
        /// </summary>
        /// <param name="canvasWidth"></param>
        /// <param name="fitSize"></param>
        private void FitToHorizontal(double canvasWidth, double fitSize)
        {
            ImageCenterLeft = (canvasWidth - fitSize) / 2;
            ImageCenterTop = 0.0;
        }

        /// <summary>
        /// 이미지가 수직으로 Fit 하도록 이미지 보정
        /// </summary>
        /// <param name="canvasHeight"></param>
        /// <param name="fitSize"></param>
        private void FitToVertical(double canvasHeight, double fitSize)
        {
            ImageCenterLeft = 0;
            ImageCenterTop = (canvasHeight - fitSize) / 2;
        }

        private void UpdateUI(bool isUpdateLayout = false)
        {
            // Does nothing until a crop view is attached.
            _cropView?.UpdateUI(isUpdateLayout);
        }

        #endregion EventMethod

        private void ImageChanged()
        {
            // Sets the flag only on the change from false to true, so repeated edits raise a
            // single notification. Clearing the flag is left to the save paths and to crop-mode
            // restoration.
            if (!_isModified)
            {
                IsModified = true;
            }
        }
    }
}
