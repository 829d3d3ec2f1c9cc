/*
 * Keeps the ordered list of images for a project, matched by source path, and derives from their
 * exposure columns whether a project can be built and what status message to show. Every change to
 * the list, to a column through SetColumn, or to the settings ends in UpdateStatus, which
 * recomputes the ready flag, the status format string and each item's exposure offset, then raises
 * the shared notifier. The relight and denoise checks and status getters reuse that cached result
 * and add their own image-count and same-settings rules. CloneImages and RestoreImages give undo
 * commands deep snapshots of the list.
 */
using System;
using System.Collections.Generic;
using App.Ui;
using OloLocalize;
using App.Color;

namespace App.Presets
{
    class ImageSelection
    {
        // Data
        private List<ImageItem> m_vItems;
        /// <summary>
        /// When true, offsets come straight from the entered Exposure Compensation values instead
        /// of from shutter speed, F-number and ISO.
        /// </summary>
        private bool m_bUseExposureCompensation;
        private bool m_bAutoAlign;
        private int m_iDeghostMode;
        /// <summary>
        /// Set by UpdateStatus only when offsets were derived from shutter speed, F-number and ISO;
        /// it stays false in compensation mode.
        /// </summary>
        private bool m_bExposureComputed;
        /// <summary>
        /// Cached result of the last UpdateStatus; the IsReadyFor methods combine it with their own
        /// checks.
        /// </summary>
        private bool m_bReady;
        /// <summary>
        /// Format string built by UpdateStatus; null until the first UpdateStatus, which the status
        /// getters detect and fill in.
        /// </summary>
        private string m_szStatus;
        /// <summary>
        /// Raised at the end of every UpdateStatus; the status getters disable it for a moment when
        /// they must build the status.
        /// </summary>
        private ChangeNotifier m_pNotifier;
        private bool m_bExport;
        private string m_szOutputFolder;

        // Constructor/destructor
        public ImageSelection( ChangeNotifier pNotifier ) {
            // m_bUseExposureCompensation, m_bReady and m_bExposureComputed start false by default,
            // and m_szStatus stays null so the first status getter builds it.
            m_vItems        = new List<ImageItem>();
            m_szStatus = null;
            m_bAutoAlign = false;
            m_iDeghostMode = 0;
            m_bExport = false;
            m_szOutputFolder = null;
            m_pNotifier      = pNotifier;
        }

        // Methods
        public int GetCount( ) { 
            return m_vItems.Count;
        }

        public ImageItem GetImage( int no ) {
            // Returns the stored object itself, so changes made through it do not run
            // UpdateStatus.
            return m_vItems[no];
        }

        /// <summary>
        /// Adds items by reference, skipping any whose SourcePath is already present. Because
        /// accepted items join m_vItems at once, a path repeated within pItems is added only once.
        /// Returns true if at least one item was added.
        /// </summary>
        public bool AddImages( List<ImageItem> pItems ) {
            bool     bAddedItems = false;
            int     newi, existingi;
            bool    bItemAlreadyExists;

            for ( newi = 0; ( pItems.Count > newi ); ++newi )  {
                bItemAlreadyExists = false;
                for ( existingi = 0; ( m_vItems.Count > existingi ); ++existingi ) {
                    if ( pItems[newi].SourcePath == m_vItems[existingi].SourcePath ) {
                        bItemAlreadyExists = true;
                        break;
                    }
                }
                if ( !bItemAlreadyExists ) {
                    m_vItems.Add( pItems[newi] );
                    bAddedItems = true;
                }
            }

            // The status is refreshed and the notifier raised even when nothing was added.
            UpdateStatus( false );

            return bAddedItems;
        }

        /// <summary>
        /// For each given item, removes the first stored item with the same SourcePath, so the
        /// passed objects may be clones rather than the stored ones.
        /// </summary>
        public void RemoveImages( List<ImageItem> pItems ) {
            int     existingi, newi;
            bool    bFound;

            for ( newi = 0; ( pItems.Count > newi ); ++newi )  {
                bFound = false;
                for ( existingi = 0; ( m_vItems.Count > existingi ); ++existingi ) {
                    if ( pItems[newi].SourcePath == m_vItems[existingi].SourcePath ) {
                        m_vItems.RemoveAt( existingi );
                        bFound = true;
                        break;
                    }
                }
                if ( !bFound ) {
                    // A path that is not found throws here; removals done earlier in this call
                    // stay in place and UpdateStatus is not reached.
                    throw new InvalidOperationError( Translations.InternalError, "Image to remove not found.", 195, "XXXOLOPLcHvIFPfNsLkFBUtOLOXXX", "Fri Oct 18 19:43:30 2019", "XXXOLOUtKgBYgPRBIGKyzUzJngevJghKAQsCTrZRDFMtaVJzoXbLxySMHsTowpdtCatURkbnsVlJmwJImBwRXsTralUbscyrssNhMamTGRjyAZMLCTBMpEUuVPSBPewaBdirCOLOXXX" );
                }
            }
            UpdateStatus( false );
        }

        public void ClearImages( ) {
            m_vItems.Clear( );
            UpdateStatus( false );
        }

        /// <summary>
        /// Each item is cloned, so later edits to the live list do not change the returned
        /// snapshot.
        /// </summary>
        public List<ImageItem> CloneImages( ) {
            List<ImageItem> vItems;
            ImageItem     pItem;

            vItems = new List<ImageItem>( );
            if ( m_vItems != null ) {
                foreach ( ImageItem p in m_vItems ) {
                    pItem = p;
                    vItems.Add( pItem.Clone( ) );
                }
            }

            return vItems;
        }

        /// <summary>
        /// Replaces the list with copies of the snapshot, so the same snapshot can be restored more
        /// than once. Passing null empties the list.
        /// </summary>
        public void RestoreImages( List<ImageItem> pItems ) {
            if ( pItems == null ) {
                m_vItems = new List<ImageItem>( );
            } else {
                m_vItems = new List<ImageItem>( );
                foreach ( ImageItem p in pItems ) {
                    m_vItems.Add( p.Clone( ) );
                }
            }

            // Update project info
            UpdateStatus( false );
        }

        /// <summary>
        /// Column ids: 1 shutter speed, 2 F-number, 3 ISO, 4 exposure compensation; any other id
        /// throws. The live column object is returned, so writing to it changes the item without
        /// refreshing the status, whereas SetColumn does refresh it.
        /// </summary>
        public ValueColumn GetColumn( int iItem, int columnId ) {
            ValueColumn            pTheColumn;

            pTheColumn = null;
            switch ( columnId ) {
                case 4:
                    pTheColumn = m_vItems[iItem].ExposureCompensation;
                    break;
                case 3:
                    pTheColumn = m_vItems[iItem].Iso;
                    break;
                case 2:
                    pTheColumn = m_vItems[iItem].FNumber;
                    break;
                case 1:
                    pTheColumn = m_vItems[iItem].ShutterSpeed;
                    break;
                default:
                    throw new ArgumentError( Translations.InternalError, "'pColumn' argument has an invalid value.", 539, "XXXOLOPLcHvIFPfNsLkFBUtOLOXXX", "Fri Oct 18 19:43:30 2019", "XXXOLORASTlohzcVGBjkOrqymHtQwHMUtHOoKPyKUvQTJqsDDGBlMNjJMivkPrdCETQhMzBLjeszrfPWSnGBSKcqgOLOXXX" );
            }

            return pTheColumn;
        }

        /// <summary>
        /// Stores a copy of pTheColumn, so the caller may keep reusing its object, then recomputes
        /// status and offsets.
        /// </summary>
        public void SetColumn( ValueColumn pTheColumn, int iItem, int columnId ) {
            switch ( columnId ) {
                case 4:
                    m_vItems[iItem].ExposureCompensation = new ValueColumn( pTheColumn );
                    break;
                case 3:
                    m_vItems[iItem].Iso = new ValueColumn( pTheColumn );
                    break;
                case 2:
                    m_vItems[iItem].FNumber = new ValueColumn( pTheColumn );
                    break;
                case 1:
                    m_vItems[iItem].ShutterSpeed = new ValueColumn( pTheColumn );
                    break;
                default:
                    throw new ArgumentError( Translations.InternalError, "'pColumn' argument has an invalid value.", 576, "XXXOLOPLcHvIFPfNsLkFBUtOLOXXX", "Fri Oct 18 19:43:30 2019", "XXXOLOcIugIKYfTekhgEfOFQwUyGdZIqMuRNsVBIxzujbJxmmMCFdRBlNWyFHWLBmaWehjSixhLVqNRLnVemTYdYnHGEKqrOLOXXX" );
            }

            // Update project info
            UpdateStatus( true );
        }

        /// <summary>
        /// Meaningful after UpdateStatus; true means each item's ExposureValue and ExposureOffset
        /// were filled from shutter speed, F-number and ISO.
        /// </summary>
        public bool IsExposureComputed() {
            return m_bExposureComputed;
        }

        public bool IsReady() {
            return m_bReady;
        }

        /// <summary>
        /// Requires the cached ready flag plus two to six images whose deciding settings match. The
        /// mode order follows UpdateStatus: with compensation on, all compensation values must be
        /// equal; with F-number absent from every image, only shutter speeds must match; with all
        /// values present, both shutter speed and F-number must match. For example, three images at
        /// 1/125 and f/8 pass, while seven images fail on count alone.
        /// </summary>
        public bool IsReadyForRelight() {
            int                 i;
            bool                bShutterSpeedMissing;
            bool                bFNumberMissing, bFNumberPresent, bFNumberAllMissing;
            bool                bExposureCompensationMissing;
            float               shutterSpeed, fNumber, exposureCompensation;
            bool                bConsistent;

            bShutterSpeedMissing = false;
            bFNumberMissing = false;
            bFNumberPresent = false;
            bExposureCompensationMissing = false;
            // One pass records which columns are missing anywhere; a single missing value sets the
            // flag for the whole selection.
            foreach ( ImageItem p in m_vItems ) {
                if ( !p.ShutterSpeed.HasValue ) {
                    bShutterSpeedMissing = true;
                }
                if ( !p.FNumber.HasValue ) {
                    bFNumberMissing = true;
                } else {
                    bFNumberPresent = true;
                }
                if ( !p.ExposureCompensation.HasValue ) {
                    bExposureCompensationMissing = true;
                }
            }
            // True only when no item has an F-number; a mix of present and missing values is not
            // this case.
            bFNumberAllMissing = bFNumberMissing && !bFNumberPresent;

            bConsistent = true;
            // Cases that match no branch, such as some F-numbers missing, leave bConsistent true;
            // UpdateStatus leaves m_bReady false for them, so the result is still false.
            if ( ( m_vItems.Count >= 2 ) && ( m_vItems.Count <= 6 ) ) {
                if ( m_bUseExposureCompensation == true ) {
                    if ( bExposureCompensationMissing == false ) {
                        exposureCompensation = m_vItems[0].ExposureCompensation.Value;
                        for ( i = 0; ( i < m_vItems.Count ); ++i ) {
                            if ( exposureCompensation != m_vItems[i].ExposureCompensation.Value ) {
                                bConsistent = false;
                                break;
                            }
                        }
                    }
                } else if ( bFNumberAllMissing && !bShutterSpeedMissing ) {
                    shutterSpeed = m_vItems[0].ShutterSpeed.Value;
                    for ( i = 0; ( i < m_vItems.Count ); ++i ) {
                        if ( shutterSpeed != m_vItems[i].ShutterSpeed.Value ) {
                            bConsistent = false;
                            break;
                        }
                    }
                } else if ( !bFNumberMissing && !bShutterSpeedMissing ) {
                    shutterSpeed = m_vItems[0].ShutterSpeed.Value;
                    fNumber = m_vItems[0].FNumber.Value;
                    for ( i = 0; ( i < m_vItems.Count ); ++i ) {
                        if ( ( shutterSpeed != m_vItems[i].ShutterSpeed.Value ) || ( fNumber != m_vItems[i].FNumber.Value ) ) {
                            bConsistent = false;
                            break;
                        }
                    }
                }
            } else {
                bConsistent = false;
            }

            return m_bReady && bConsistent;
        }

        /// <summary>
        /// Same rule as IsReadyForRelight, but with no upper limit: any count of two or more
        /// images qualifies.
        /// </summary>
        public bool IsReadyForDenoise() {
            int                 i;
            bool                bShutterSpeedMissing;
            bool                bFNumberMissing, bFNumberPresent, bFNumberAllMissing;
            bool                bExposureCompensationMissing;
            float               shutterSpeed, fNumber, exposureCompensation;
            bool                bConsistent;

            bShutterSpeedMissing = false;
            bFNumberMissing = false;
            bFNumberPresent = false;
            bExposureCompensationMissing = false;
            foreach ( ImageItem p in m_vItems ) {
                if ( !p.ShutterSpeed.HasValue ) {
                    bShutterSpeedMissing = true;
                }
                if ( !p.FNumber.HasValue ) {
                    bFNumberMissing = true;
                } else {
                    bFNumberPresent = true;
                }
                if ( !p.ExposureCompensation.HasValue ) {
                    bExposureCompensationMissing = true;
                }
            }
            bFNumberAllMissing = bFNumberMissing && !bFNumberPresent;

            bConsistent = true;
            if ( m_vItems.Count < 2 ) {
                bConsistent = false;
            } else if ( m_bUseExposureCompensation == true ) {
                if ( bExposureCompensationMissing == false ) {
                    exposureCompensation = m_vItems[0].ExposureCompensation.Value;
                    for ( i = 0; ( i < m_vItems.Count ); ++i ) {
                        if ( exposureCompensation != m_vItems[i].ExposureCompensation.Value ) {
                            bConsistent = false;
                            break;
                        }
                    }
                }
            } else if ( bFNumberAllMissing && !bShutterSpeedMissing ) {
                shutterSpeed = m_vItems[0].ShutterSpeed.Value;
                for ( i = 0; ( i < m_vItems.Count ); ++i ) {
                    if ( shutterSpeed != m_vItems[i].ShutterSpeed.Value ) {
                        bConsistent = false;
                        break;
                    }
                }
            } else if ( !bFNumberMissing && !bShutterSpeedMissing ) {
                shutterSpeed = m_vItems[0].ShutterSpeed.Value;
                fNumber = m_vItems[0].FNumber.Value;
                for ( i = 0; ( i < m_vItems.Count ); ++i ) {
                    if ( ( shutterSpeed != m_vItems[i].ShutterSpeed.Value ) || ( fNumber != m_vItems[i].FNumber.Value ) ) {
                        bConsistent = false;
                        break;
                    }
                }
            }

            return m_bReady && bConsistent;
        }

        /// <summary>
        /// Switching mode changes which columns decide readiness, so status and offsets are
        /// recomputed at once.
        /// </summary>
        public void SetUseExposureCompensation( bool bUse ) {
            m_bUseExposureCompensation = bUse;
            UpdateStatus( false );
        }

        public bool GetUseExposureCompensation() {
            return m_bUseExposureCompensation;
        }

        /// <summary>
        /// Changing alignment also refreshes the status and raises the notifier, though it takes no
        /// part in the readiness rules.
        /// </summary>
        public void SetAutoAlign( bool bAutoAlign ) {
            m_bAutoAlign = bAutoAlign;
            UpdateStatus( false );
        }

        public bool GetAutoAlign() {
            return m_bAutoAlign;
        }

        public void SetDeghostMode( int iMode ) {
            m_iDeghostMode = iMode;
            UpdateStatus( false );
        }

        public int GetDeghostMode() {
            return m_iDeghostMode;
        }

        /// <summary>
        /// Builds the status on first use with the notifier turned off, so a read raises no change
        /// notification, then restores the notifier's previous enabled state.
        /// </summary>
        public string GetDescription() {
            string        pszProject, pszAProject;

            if ( null == m_szStatus ) {
                bool    bWereNotificationsEnabled = m_pNotifier.GetEnabled();

                m_pNotifier.SetEnabled( false );
                UpdateStatus( true );
                m_pNotifier.SetEnabled( bWereNotificationsEnabled );
            }

            pszAProject = Translations._( "an HDR Project" );
            pszProject = Translations._( "HDR Project" );

            // m_szStatus acts as a format string: argument 0 is the project phrase with an article
            // and argument 1 the bare project name.
            return ( String.Format( m_szStatus, pszAProject, pszProject ) );
        }

        /// <summary>
        /// Starts from the general status and replaces it with a count message outside 2..6 images,
        /// or with a mismatch message when the exposure settings differ between images. Uses the
        /// same mode rules as IsReadyForRelight.
        /// </summary>
        public string GetRelightStatus() {
            int                     i;
            bool                    bShutterSpeedMissing;
            bool                    bFNumberMissing, bFNumberPresent, bFNumberAllMissing;
            bool                    bExposureCompensationMissing;
            float                   shutterSpeed, fNumber, exposureCompensation;
            string                  pszMessage, pszAProject, pszProject;

            if ( null == m_szStatus ) {
                bool    bWereNotificationsEnabled = m_pNotifier.GetEnabled();

                m_pNotifier.SetEnabled( false );
                UpdateStatus( true );
                m_pNotifier.SetEnabled( bWereNotificationsEnabled );
            }

            pszAProject = Translations._( "a Relight Project" );
            pszProject = Translations._( "Relight Project" );
            pszMessage = String.Format( m_szStatus, pszAProject, pszProject );

            bShutterSpeedMissing = false;
            bFNumberMissing = false;
            bFNumberPresent = false;
            bExposureCompensationMissing = false;
            foreach ( ImageItem p in m_vItems ) {
                if ( !p.ShutterSpeed.HasValue ) {
                    bShutterSpeedMissing = true;
                }
                if ( !p.FNumber.HasValue ) {
                    bFNumberMissing = true;
                } else {
                    bFNumberPresent = true;
                }
                if ( !p.ExposureCompensation.HasValue ) {
                    bExposureCompensationMissing = true;
                }
            }
            bFNumberAllMissing = bFNumberMissing && !bFNumberPresent;

            // Outside two to six images, the count message replaces the general status regardless
            // of any mismatch.
            if ( ( m_vItems.Count >= 2 ) && ( m_vItems.Count <= 6 ) ) {
                if ( m_bUseExposureCompensation == true ) {
                    if ( bExposureCompensationMissing == false ) {
                        exposureCompensation = m_vItems[0].ExposureCompensation.Value;
                        for ( i = 0; ( i < m_vItems.Count ); ++i ) {
                            if ( exposureCompensation != m_vItems[i].ExposureCompensation.Value ) {
                                pszMessage = Translations._( "All images must have the same Exposure Compensation value." );
                                break;
                            }
                        }
                    }
                } else if ( bFNumberAllMissing && !bShutterSpeedMissing ) {
                    shutterSpeed = m_vItems[0].ShutterSpeed.Value;
                    for ( i = 0; ( i < m_vItems.Count ); ++i ) {
                        if ( shutterSpeed != m_vItems[i].ShutterSpeed.Value ) {
                            pszMessage = Translations._( "All images must have the same Shutter Speed and F-Number values." );
                            break;
                        }
                    }
                } else if ( !bFNumberMissing && !bShutterSpeedMissing ) {
                    shutterSpeed = m_vItems[0].ShutterSpeed.Value;
                    fNumber = m_vItems[0].FNumber.Value;
                    for ( i = 0; ( i < m_vItems.Count ); ++i ) {
                        if ( ( shutterSpeed != m_vItems[i].ShutterSpeed.Value ) || ( fNumber != m_vItems[i].FNumber.Value ) ) {
                            pszMessage = Translations._( "All images must have the same Shutter Speed and F-Number values." );
                            break;
                        }
                    }
                }
            } else {
                pszMessage = Translations._( "Add two to six images to Image Selection above to create a Relight Project." );
            }

            return pszMessage;
        }

        /// <summary>
        /// Denoise counterpart of GetRelightStatus: the general message is replaced when fewer than
        /// two images are selected or when the deciding settings differ, with no upper image limit.
        /// </summary>
        public string GetDenoiseStatus() {
            int                     i;
            bool                    bShutterSpeedMissing;
            bool                    bFNumberMissing, bFNumberPresent, bFNumberAllMissing;
            bool                    bExposureCompensationMissing;
            float                   shutterSpeed, fNumber, exposureCompensation;
            string                  pszMessage, pszAProject, pszProject;

            if ( null == m_szStatus ) {
                bool    bWereNotificationsEnabled = m_pNotifier.GetEnabled();

                m_pNotifier.SetEnabled( false );
                UpdateStatus( true );
                m_pNotifier.SetEnabled( bWereNotificationsEnabled );
            }

            pszAProject = Translations._( "a Denoise Project" );
            pszProject = Translations._( "Denoise Project" );
            pszMessage = String.Format( m_szStatus, pszAProject, pszProject );

            bShutterSpeedMissing = false;
            bFNumberMissing = false;
            bFNumberPresent = false;
            bExposureCompensationMissing = false;
            foreach ( ImageItem p in m_vItems ) {
                if ( !p.ShutterSpeed.HasValue ) {
                    bShutterSpeedMissing = true;
                }
                if ( !p.FNumber.HasValue ) {
                    bFNumberMissing = true;
                } else {
                    bFNumberPresent = true;
                }
                if ( !p.ExposureCompensation.HasValue ) {
                    bExposureCompensationMissing = true;
                }
            }
            bFNumberAllMissing = bFNumberMissing && !bFNumberPresent;

            if ( m_vItems.Count < 2 ) {
                pszMessage = Translations._( "Add two or more images to Image Selection above to create a Denoise Project." );
            } else if ( m_bUseExposureCompensation == true ) {
                if ( bExposureCompensationMissing == false ) {
                    exposureCompensation = m_vItems[0].ExposureCompensation.Value;
                    // Item 0 is the reference value, so the scan can begin at 1; the other loops
                    // begin at 0 and merely compare item 0 with itself first.
                    for ( i = 1; ( i < m_vItems.Count ); ++i ) {
                        if ( exposureCompensation != m_vItems[i].ExposureCompensation.Value ) {
                            pszMessage = Translations._( "All images must have the same Exposure Compensation value." );
                            break;
                        }
                    }
                }
            } else if ( bFNumberAllMissing && !bShutterSpeedMissing ) {
                shutterSpeed = m_vItems[0].ShutterSpeed.Value;
                for ( i = 0; ( i < m_vItems.Count ); ++i ) {
                    if ( shutterSpeed != m_vItems[i].ShutterSpeed.Value ) {
                        pszMessage = Translations._( "All images must have the same Shutter Speed and F-Number values." );
                        break;
                    }
                }
            } else if ( !bFNumberMissing && !bShutterSpeedMissing ) {
                shutterSpeed = m_vItems[0].ShutterSpeed.Value;
                fNumber = m_vItems[0].FNumber.Value;
                for ( i = 0; ( i < m_vItems.Count ); ++i ) {
                    if ( ( shutterSpeed != m_vItems[i].ShutterSpeed.Value ) || ( fNumber != m_vItems[i].FNumber.Value ) ) {
                        pszMessage = Translations._( "All images must have the same Shutter Speed and F-Number values." );
                        break;
                    }
                }
            }

            return pszMessage;
        }

        /// <summary>
        /// Recomputes everything derived from the list in one pass: missing-column flags, the
        /// status format string, the ready flag, then per-item exposure values and offsets, and
        /// finally raises the notifier. The ready and computed flags are cleared first, so any
        /// branch that does not set them leaves them false.
        /// </summary>
        public void UpdateStatus( bool bForce ) {
            int      i;
            bool  bShutterSpeedMissing, bIsoMissing, bExposureCompensationMissing;
            bool  bFNumberMissing, bFNumberPresent, bFNumberAllMissing;
            double  minEv, maxEv;
            double  medEv;
            double  bestDiff;
            int      bestMedianIdx;
            float  fNumber;
            ImageItem  pItem;

            m_bReady = false;
            m_bExposureComputed = false;

            bShutterSpeedMissing = false;
            bFNumberMissing = false;
            bFNumberPresent = false;
            bIsoMissing = false;
            bExposureCompensationMissing = false;
            foreach ( ImageItem p in m_vItems ) {
                if ( !p.ShutterSpeed.HasValue ) {
                    bShutterSpeedMissing = true;
                }
                if ( !p.FNumber.HasValue ) {
                    bFNumberMissing = true;
                } else {
                    bFNumberPresent = true;
                }
                if ( !p.Iso.HasValue ) {
                    bIsoMissing = true;
                }
                if ( !p.ExposureCompensation.HasValue ) {
                    bExposureCompensationMissing = true;
                }
            }
            bFNumberAllMissing = bFNumberMissing && !bFNumberPresent;

            // Rules are checked in order: empty list, compensation mode, F-number, shutter speed,
            // ISO. Missing ISO, or F-numbers missing from every image, still count as ready and
            // are left out of the exposure math below.
            m_szStatus = "";
            if ( m_vItems.Count < 1 ) {
                m_szStatus = Translations._( "Add one or more images to Image Selection above to create project." );
            } else if ( m_bUseExposureCompensation == true ) {
                // In this mode only compensation matters; missing shutter speed, F-number or ISO
                // is not checked.
                if ( bExposureCompensationMissing ) {
                    m_szStatus = Translations._( "Please enter the missing Exposure Compensation values." );
                } else {
                    m_szStatus = Translations._( "Ready to create project!" );
                    m_bReady = true;
                }
            } else if ( bFNumberMissing ) {
                // With F-numbers missing, a missing shutter speed decides the message; F-numbers
                // missing on every image are accepted, missing on only some are not.
                if ( bShutterSpeedMissing ) {
                    m_szStatus = Translations._( "Shutter Speed and F-Number values are required to build project. Manually set the missing values." );
                } else if ( bFNumberAllMissing ) {
                    m_szStatus = Translations._( "Ready to create project (missing F-Number will be ignored)!" );
                    m_bReady = true;
                } else {
                    m_szStatus = Translations._( "F-Number values are required to build project. Manually set the missing values." );
                }
            } else if ( bShutterSpeedMissing ) {
                m_szStatus = Translations._( "Shutter Speed values are required to build project. Manually set the missing values." );
            } else if ( bIsoMissing ) {
                m_szStatus = Translations._( "Ready to create project (missing ISO speed will be ignored)!" );
                m_bReady = true;
            } else {
                m_szStatus = Translations._( "Ready to create project!" );
                m_bReady = true;
            }

            if ( m_bReady && ( m_bUseExposureCompensation == false ) ) {
                // Compute exposure values
                minEv = 10000000000.0;
                maxEv = -10000000000.0;
                for ( i = 0; ( i < m_vItems.Count ); ++i ) {
                    pItem = m_vItems[i];
                    // With no F-number anywhere, every image uses 1.0, so the F-number is the same
                    // for all images.
                    if ( bFNumberAllMissing ) {
                        fNumber = 1.0f;
                    } else {
                        fNumber = pItem.FNumber.Value;
                    }
                    // ISO is used only if every image has it; one missing ISO switches all images
                    // to RatioTv.
                    if ( bIsoMissing ) {
                        pItem.ExposureValue = (float)ExifRecord.RatioTv( pItem.ShutterSpeed.Value, fNumber );
                    } else {
                        pItem.ExposureValue = (float)ExifRecord.RatioDv( pItem.ShutterSpeed.Value, fNumber, pItem.Iso.Value );
                    }

                    if ( pItem.ExposureValue < minEv ) {
                        minEv = pItem.ExposureValue;
                    }
                    if ( pItem.ExposureValue > maxEv ) {
                        maxEv = pItem.ExposureValue;
                    }
                }

                // Find median exposure
                medEv     = ( maxEv + minEv ) * 0.5;
                bestDiff = 10000000000.0;
                bestMedianIdx = -1;
                for ( i = 0; ( i < m_vItems.Count ); ++i ) {
                    pItem = m_vItems[i];
                    // Strict less-than keeps the earliest image on ties; values -1 and 1 give
                    // midpoint 0, both at distance 1, so the first image wins.
                    if ( Math.Abs( pItem.ExposureValue - medEv ) < bestDiff ) {
                        bestDiff     = Math.Abs( pItem.ExposureValue - medEv );
                        bestMedianIdx = i;
                    }
                }
                // The index stays -1 only if no distance falls below 1e10, for example when
                // exposure values are NaN, since comparisons with NaN are false.
                if ( -1 == bestMedianIdx ) {
                    m_szStatus = Translations._( "Unable to compute Exposure Compensation. Please verify the entered values." );
                    m_bReady = false;
                } else {
                    for ( i = 0; ( i < m_vItems.Count ); ++i ) {
                        pItem = m_vItems[i];
                        // Offsets are relative to the chosen reference image, whose own offset is
                        // 0.
                        pItem.ExposureOffset = pItem.ExposureValue - m_vItems[bestMedianIdx].ExposureValue;
                    }
                    m_bExposureComputed = true;
                }
            } else if ( m_bReady && ( m_bUseExposureCompensation == true ) ) {
                for ( i = 0; ( i < m_vItems.Count ); ++i ) {
                    pItem = m_vItems[i];
                    pItem.ExposureOffset = -pItem.ExposureCompensation.Value;
                }
            }

            // Raised on every path through this method, including an empty list and a selection
            // that is not ready.
            m_pNotifier.Raise( );
        }

        public bool IsExport {
            get { return m_bExport; }
            set { m_bExport = value; }
        }

        public string OutputFolder {
            get { return m_szOutputFolder; }
            set { m_szOutputFolder = value; }
        }
    }
}
