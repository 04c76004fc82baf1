/*
 * Declares two callback signatures: one receives a native image pointer, the other a single status
 * byte.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.ConstrainedExecution;
using System.Security.Permissions;
using Peltevel.Gov.OBBERIA.EC.Messages;
using Peltevel.Gov.OBBERIA.EC.Utilities;

public delegate void CaptureImageCallBack(IntPtr image);
public delegate void CaptureStatusCallBack(Byte status);
