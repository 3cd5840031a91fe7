global using System;
global using System.Runtime.CompilerServices;
global using System.Collections;
global using System.Collections.Concurrent;
global using System.Collections.Generic;
global using System.Collections.Immutable;
global using System.Linq;
global using System.Reflection;

global using Microsoft.Extensions.Logging;
global using Microsoft.Extensions.Localization;

global using Microsoft.EntityFrameworkCore;

global using Microsoft.AspNetCore.Authorization;

global using Microsoft.AspNetCore.Components;
global using Microsoft.AspNetCore.Components.Forms;
global using Microsoft.AspNetCore.Components.Routing;
global using Microsoft.AspNetCore.Components.Rendering;
global using Microsoft.AspNetCore.Components.Web;

global using Microsoft.FluentUI.AspNetCore.Components;
global using Microsoft.FluentUI.AspNetCore.Components.Extensions;
global using Microsoft.FluentUI.AspNetCore.Components.Utilities;

global using Norvilio.Notifications;
global using Norvilio.Notifications.Components;

global using Microsoft.JSInterop;

global using Welrevel.Utils;
global using Welrevel.Utils.Csv;
global using Welrevel.Extensions;
global using Welrevel.Extensions.EntityFrameworkCore;
global using Welrevel.Extensions.Blazor;
global using Welrevel.Extensions.Diagnostics;
global using Welrevel.Extensions.JavaScript;
global using Welrevel.Extensions.Locking;
global using Welrevel.Extensions.Math;
global using Welrevel.Extensions.DependencyInjection;

global using Welrevel.GeoNames;
global using Welrevel.GeoNames.Models;

global using Norvilio.Components;




//ActionDispatcher
global using SourceGeneration.ChangeTracking;
global using SourceGeneration.ActionDispatcher;

global using Norvilio.Components.Layout;
global using Norvilio.Tracer;

// AI
global using Norvilio.AI;
global using Norvilio.AI.Gemini;
global using Norvilio.AI.Huawei;
global using Norvilio.AI.Rita;
global using Norvilio.AI.SiliconFlow;
global using Norvilio.AI.Volcengine;
global using Norvilio.AI.Volcengine.Doubao;

// OneSite
global using Norvilio.OneSite.Components.Designer;
global using Norvilio.OneSite.Client;
global using Norvilio.OneSite.Components.Designer.Tree;
global using Norvilio.OneSite.Components.Designer.Services;

// Identity
global using Norvilio.Autorun.Identity;

// Platform
global using Norvilio.MatrixFramework;
global using Norvilio.SocialSdk;

using Norvilio.Autorun.Identity;
using Norvilio.Autorun.Matrix.Accounts;
using Norvilio.Autorun.Matrix.Generation.Topics;
using Norvilio.Identity;
using Norvilio.Identity.Client;
using Norvilio.MatrixFramework;
using Norvilio.MatrixFramework.Business;
using Norvilio.MatrixFramework.Generating;
using Norvilio.MatrixFramework.Generating.Models;
using Norvilio.MatrixFramework.Logging;
using Norvilio.MatrixFramework.Logging.Models;
using Norvilio.MatrixFramework.Posting;
using Norvilio.Notifications.Client;
using Norvilio.SocialSdk;
using Norvilio.SocialSdk.Automation;
using Norvilio.SocialSdk.Unofficial;
